/*
 * Static helpers for converting between bytes and hex or character text, hashing a string to an
 * MD5 hex digest, replacing one byte value throughout an array, and mapping single-byte codes to
 * Portuguese description strings. The methods hold no shared state, and only StringToByteArray
 * calls another helper, GetHexVal, once per character. Hex output differs in case: EncryptMd5
 * writes lowercase digits, while ShowEncMsg writes uppercase.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SPBSecConsole
{
	internal class Util
	{
		public static string EncryptMd5(string input)
		{
			// Text is encoded with Encoding.Default, so the digest of non-ASCII input depends on
			// the platform default; the 16-byte hash becomes 32 hex characters.
			byte[] value = MD5.Create().ComputeHash(Encoding.Default.GetBytes(input));
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				stringBuilder.Append(value[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
		public static Byte[] StringToByteArray(string hex)
		{
			// Two hex characters make one byte, so an odd length is rejected with code 1000; an
			// empty string passes and yields an empty array.
			if (hex.Length % 2 == 1)
			{
				throw new SPBSecConsoleException(1000, "Conversão HEXADECIMAL", "A representação binária no formato HEXADECIMAL não pode ter um tamanho ímpar.");
			}
			byte[] array = new byte[hex.Length >> 1];
			for (int i = 0; i < hex.Length >> 1; i++)
			{
				// Example: for "1F", GetHexVal('1') is 1, shifted left to 16, plus GetHexVal('F')
				// = 15, giving byte 31.
				array[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + GetHexVal(hex[(i << 1) + 1]));
			}
			return array;
		}

		public static int GetHexVal(char hex)
		{
			// Characters below ':' count as digits ('7' is 55, minus 48 gives 7); the rest
			// subtract 55, so 'A' (65) gives 10 and 'F' gives 15.
			return hex - ((hex < ':') ? 48 : 55);
		}

		public static string ShowEncMsg(byte[] msgEnc)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < msgEnc.Length; i++)
			{
				stringBuilder.Append(msgEnc[i].ToString("X2"));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Here end is exclusive, so start == end returns an empty string.
		/// </summary>
		public static string ShowEncMsg(byte[] msgEnc, int start, int end)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = start; i < end; i++)
			{
				stringBuilder.Append(msgEnc[i].ToString("X2"));
			}
			return stringBuilder.ToString();
		}

		public static string ShowStr(byte[] msgEnc, int start, int end)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Here end is inclusive, so ShowStr(b, 0, 2) reads three bytes; each byte becomes the
			// char with the same code point, with no decoding.
			for (int i = start; i <= end; i++)
			{
				stringBuilder.Append((char)msgEnc[i]);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Codes 1 to 6 map to fixed names; any other value, including 0, returns an empty string.
		/// </summary>
		public static string GetAC(byte value)
		{
			string result = "";
			switch (value)
			{
				case 1:
					result = "SPB-Serpro";
					break;
				case 2:
					result = "SPB-Certisign";
					break;
				case 3:
					result = "Pessoas Físicas";
					break;
				case 4:
					result = "SPB-Serasa";
					break;
				case 5:
					result = "SPB-CAIXA";
					break;
				case 6:
					result = "SPB-Valid";
					break;
			}
			return result;
		}

		public static Byte[] ChangeChar(byte[] pMsgEncrypt, byte origem, byte destino)
		{
			// array is the same reference as pMsgEncrypt, so the replacements change the caller's
			// array in place as well as being returned.
			byte[] array = pMsgEncrypt;
			for (int i = 0; i < pMsgEncrypt.Length; i++)
			{
				if (pMsgEncrypt[i] == origem)
				{
					array[i] = destino;
				}
				else
				{
					array[i] = pMsgEncrypt[i];
				}
			}
			return array;
		}

		/// <summary>
		/// Codes 0 to 20 each have a text; any value above 20 matches no case and returns an empty
		/// string.
		/// </summary>
		public static string GetErrors(byte value)
		{
			string result = "";
			switch (value)
			{
				case 0:
					result = "Sem erros, segurança conferida";
					break;
				case 1:
					result = "Cabeçalho de segurança zerado ou incompatível";
					break;
				case 2:
					result = "Versão inválida ou incompatível";
					break;
				case 3:
					result = "Algoritmo da chave do destinatário inválido";
					break;
				case 4:
					result = "Algoritmo simétrico inválido";
					break;
				case 5:
					result = "Algoritmo da chave da Instituição inválido ou divergente";
					break;
				case 6:
					result = "Algoritmo de \"hash\" não corresponde ao indicado";
					break;
				case 7:
					result = "Código da PC do certificado do destinatário inválido";
					break;
				case 8:
					result = "Número de série do certificado do destinatário inválido";
					break;
				case 9:
					result = "Código da PC do certificado inválido";
					break;
				case 10:
					result = "Número de série do certificado digital da Instituição inválido";
					break;
				case 11:
					result = "Criptograma de autenticação da Mensagem inválido ou com erro";
					break;
				case 12:
					result = "Certificado não é do emissor da mensagem (fila no MQ) ";
					break;
				case 13:
					result = "Erro na extração da chave simétrica";
					break;
				case 14:
					result = "Erro gerado pelo algoritmo simétrico";
					break;
				case 15:
					result = "Tamanho da mensagem não múltiplo de 8 bytes";
					break;
				case 16:
					result = "Certificado usado não está ativado";
					break;
				case 17:
					result = "Certificado usado está vencido ou revogado pela Instituição";
					break;
				case 18:
					result = "Erro genérico de software da camada de segurança";
					break;
				case 19:
					result = "Indicação de uso específico inválida ou incompatível";
					break;
				case 20:
					result = "Certificado inválido(Usar certificado “a ativar” na GEN0006)";
					break;
			}
			return result;
		}

		public static string GetIndEspecial(byte value)
		{
			string result = "";
			// Codes 0 to 4, 6, 8 and 10 have texts, reached through nested switches; 5, 7, 9 and
			// values above 10 hit the innermost default, so this never returns an empty string.
			switch (value)
			{
				case 0:
					result = "Nenhum indicador";
					break;
				case 1:
					result = "Mensagem que utiliza um certificado ainda não ativado (caso da GEN0006)";
					break;
				case 2:
					result = "Mensagem não cifrada para o destinatário";
					break;
				case 3:
					result = "Mensagem não cifrada (nos casos das mensagens GEN0004)";
					break;
				case 4:
					result = "Indicativo de arquivo não compactado";
					break;
				default:
					switch (value)
					{
						case 6:
							result = "Indicativo de arquivo não compactado, sem cifragem, de uso público";
							break;
						default:
							switch (value)
							{
								case 8:
									result = "Indicativo de arquivo compactado padrão Zip";
									break;
								case 10:
									result = "Indicativo de arquivo compactado padrão Zip, sem cifragem, de uso público";
									break;
								default:
									result = "Sem descrição prevista";
									break;
							}
							break;
					}
					break;
			}
			return result;
		}
	}
}
