/*
 * Stores a user's rights as bit flags in the single ACL integer, each permission property reading
 * or setting one bit of it. The operator bit (128) makes every Can getter return true regardless
 * of its own bit, while IsUserNSAuthorization and IsUserToken ignore it. Description summarises
 * four of the rights in Portuguese.
 */
using System.Collections.Generic;

namespace SPBSecConsole
{
	public class SPBUser
	{
		public string UserName { get; set; }
		public bool IsBlocked { get; set; }
		public int ACL { get; set; }
		/// <summary>
		/// While IsOperator is set, this getter stays true even after the setter clears bit 1; the
		/// same holds for every Can property.
		/// </summary>
		public bool CanDeleteObjects
		{
			get => this.IsOperator || ((this.ACL & 1) == 1);
			set => this.ACL = value ? (this.ACL | 1) : (this.ACL & ~1);
		}
		public bool CanReadObjects
		{
			get => this.IsOperator || ((this.ACL & 2) == 2);
			set => this.ACL = value ? (this.ACL | 2) : (this.ACL & ~2);
		}
		/// <summary>
		/// Shares bit 2 with CanReadObjects, so setting either one changes both.
		/// </summary>
		public bool CanListObjects
		{
			get => this.IsOperator || ((this.ACL & 2) == 2);
			set => this.ACL = value ? (this.ACL | 2) : (this.ACL & ~2);
		}
		public bool CanCreateObjects
		{
			get => this.IsOperator || ((this.ACL & 4) == 4);
			set => this.ACL = value ? this.ACL | 4 : this.ACL & ~4;
		}
		public bool CanUpdateObjects
		{
			get => this.IsOperator || ((this.ACL & 8) == 8);
			set => this.ACL = value ? this.ACL | 8 : this.ACL & ~8;
		}
		/// <summary>
		/// Shares bit 8 with CanUpdateObjects.
		/// </summary>
		public bool CanWriteObjects
		{
			get => this.IsOperator || ((this.ACL & 8) == 8);
			set => this.ACL = value ? this.ACL | 8 : this.ACL & ~8;
		}
		public bool CanCreateUser
		{
			get => this.IsOperator || ((this.ACL & 16) == 16);
			set => this.ACL = value ? this.ACL | 16 : this.ACL & ~16;
		}
		/// <summary>
		/// Shares bit 16 with CanCreateUser.
		/// </summary>
		public bool CanDeleteUser
		{
			get => this.IsOperator || ((this.ACL & 16) == 16);
			set => this.ACL = value ? this.ACL | 16 : this.ACL & ~16;
		}
		public bool CanUserAccessRemoteLog
		{
			get => this.IsOperator || ((this.ACL & 32) == 32);
			set => this.ACL = value ? this.ACL | 32 : this.ACL & ~32;
		}
		public bool CanListUser
		{
			get => this.IsOperator || ((this.ACL & 64) == 64);
			set => this.ACL = value ? this.ACL | 64 : this.ACL & ~64;
		}
		/// <summary>
		/// Clearing it removes only bit 128: ACL 130 becomes 2, after which CanReadObjects stays
		/// true but CanDeleteObjects turns false.
		/// </summary>
		public bool IsOperator
		{
			get => (this.ACL & 128) == 128;
			set => this.ACL = value ? this.ACL | 128 : this.ACL & ~128;
		}
		public bool CanUserExtractBackup
		{
			get => this.IsOperator || ((this.ACL & 256) == 256);
			set => this.ACL = value ? this.ACL | 256 : this.ACL & ~256;
		}
		/// <summary>
		/// Shares bit 256 with CanUserExtractBackup.
		/// </summary>
		public bool CanUserRestoreBackup
		{
			get => this.IsOperator || ((this.ACL & 256) == 256);
			set => this.ACL = value ? this.ACL | 256 : this.ACL & ~256;
		}
		public bool CanUserUpdateFirmware
		{
			get => this.IsOperator || ((this.ACL & 512) == 512);
			set => this.ACL = value ? this.ACL | 512 : this.ACL & ~512;
		}
		public bool IsUserNSAuthorization
		{
			get => (this.ACL & 1024) == 1024;
			set => this.ACL = value ? this.ACL | 1024 : this.ACL & ~1024;
		}
		public bool IsUserToken
		{
			get => (this.ACL & 536870912) == 536870912;
			set => this.ACL = value ? this.ACL | 536870912 : this.ACL & ~536870912;
		}
		public List<SPBUser> Trustees { get; set; }
		public List<SPBUser> Trusters { get; set; }
		public string Password { get; set; }
		public string Description
		{
			get
			{
				var desc = (this.CanCreateObjects ? "Cria," : "Não Cria,") + (this.CanReadObjects ? "Lê," : "Não Lê,") + (this.CanUpdateObjects ? "Atualiza," : "Não Atualiza,") + (this.CanDeleteObjects ? "Apaga," : "Não Apaga,");
				// Left-aligns UserName in 19 characters and drops desc's trailing comma, so ACL 2
				// gives (Não Cria,Lê,Não Atualiza,Não Apaga).
				return string.Format("{0,-19}({1})", UserName, desc.Substring(0, desc.Length - 1));
			}
		}
	}
}
