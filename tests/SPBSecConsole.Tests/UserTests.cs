/*
 * Tests that drive the Users screen and the Password dialog by setting controls and calling their
 * private event handlers through Ui. Each test then checks the result in the HSM store, in the
 * list view and in the recorded message-box texts. Modal dialogs are answered by handlers queued
 * before the call that opens them; unanswered message boxes fall to Ui's defaults. Most tests
 * start from Hsm.Fresh, so the logged-in "operador" user is the only user besides those the test
 * creates.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Xunit;

namespace SPBSecConsole.Tests
{
    /// <summary>The Users screen driven through its own handlers, checked against the stand-in HSM.</summary>
    public class UserTests
    {
        static User Open()
        {
            // The screen is an MDI child of a shown main window, which Ui.Run disposes when the
            // test ends.
            var screen = new User { MdiParent = Ui.Mdi() };
            screen.Show();
            return screen;
        }

        static void Select(User screen, string name)
        {
            var list = Ui.Find<ListView>(screen, "lvUsuario");
            list.SelectedItems.Clear();
            // Items[name] looks an item up by its key; the tests expect each list item to be keyed
            // by user name.
            list.Items[name].Selected = true;
            // The selection handler is called directly, so the screen's fields hold the selected
            // user before the next step whatever the selection event did.
            Ui.Call(screen, "lvUsuario_SelectedIndexChanged", null, EventArgs.Empty);
        }

        static void TypePassword(Form dialog, string password, string confirmation)
        {
            Ui.Find<TextBox>(dialog, "txtPassword").Text = password;
            Ui.Find<TextBox>(dialog, "txtConfirm").Text = confirmation;
        }

        static void NewUser(string name, string password)
        {
            // Creates the user straight in the HSM without the screen, as setup for tests about
            // other actions.
            HSMDinamo.Instance.CreateUser(new SPBUser { UserName = name, Password = password });
        }

        /// <summary>RFC 4226 code for a counter.</summary>
        static string Hotp(byte[] seed, long counter)
        {
            // Turns the 64-bit counter into eight bytes with the most significant first;
            // BitConverter gives them least significant first on a little-endian host.
            byte[] c = Enumerable.Reverse(BitConverter.GetBytes(counter)).ToArray();
            byte[] h;
            using (var hmac = new HMACSHA1(seed)) h = hmac.ComputeHash(c);
            // SHA-1 gives 20 bytes, so the low four bits of the last byte pick an offset of 0 to
            // 15 and four bytes from there always fit.
            int o = h[19] & 0xF;
            // Clearing the top bit keeps the 31-bit value non-negative before the modulo.
            int bin = ((h[o] & 0x7F) << 24) | (h[o + 1] << 16) | (h[o + 2] << 8) | h[o + 3];
            // Keeps six decimal digits and pads them; for example a remainder of 1234 becomes
            // "001234".
            return (bin % 1000000).ToString("D6");
        }

        [Fact]
        public void CreatesUpdatesAndDeletesAUser()
        {
            Hsm.Fresh();
            Ui.Run(() =>
            {
                User screen = Open();
                Ui.Call(screen, "btnNew_Click", null, EventArgs.Empty);
                Ui.Find<TextBox>(screen, "txtUser").Text = "joao";
                Ui.Find<CheckBox>(screen, "chkListUser").Checked = true;
                // Queued before btnSave_Click because saving a new user opens the password dialog
                // modally; the message box that follows has no answer and gets its leftmost
                // button.
                Ui.Answer(f =>
                {
                    TypePassword(f, "abc12345", "abc12345");
                    Ui.Click(f, "btnOk");
                });
                Ui.Call(screen, "btnSave_Click", null, EventArgs.Empty);
                Assert.Equal("Usuário joao incluído.", Ui.Messages.Last());
                Assert.Contains(HSMDinamo.Instance.LoadSPBUsers(), u => u.UserName == "joao");
                // The expected mask after creation with chkListUser checked is 64.
                Assert.Equal(64, HSMDinamo.Instance.GetUserAuthMask("joao"));

                Select(screen, "joao");
                Ui.Find<CheckBox>(screen, "chkCreateUser").Checked = true;
                Ui.Call(screen, "btnSave_Click", null, EventArgs.Empty);
                Assert.Equal("Usuário joao atualizado.", Ui.Messages.Last());
                // Checking chkCreateUser and saving again is expected to add 16 to the mask,
                // giving 80.
                Assert.Equal(64 | 16, HSMDinamo.Instance.GetUserAuthMask("joao"));

                Select(screen, "joao");
                // No answer is queued, so any modal window the delete opens falls to Pump's
                // defaults.
                Ui.Call(screen, "btnDelete_Click", null, EventArgs.Empty);
                Assert.DoesNotContain(HSMDinamo.Instance.LoadSPBUsers(), u => u.UserName == "joao");
                Assert.False(Ui.Find<ListView>(screen, "lvUsuario").Items.ContainsKey("joao"));
            });
        }

        [Fact]
        public void MismatchedPasswordsKeepTheDialogOpen()
        {
            Ui.Run(() =>
            {
                var user = new SPBUser { UserName = "pedro" };
                var dialog = new Password { CurrentUser = user, IsNew = true };
                // Show, not ShowDialog, so Pump leaves the dialog alone and only answers the
                // message box the mismatch raises.
                dialog.Show();
                TypePassword(dialog, "abc12345", "abc54321");
                Ui.Click(dialog, "btnOk");
                // Single also checks that exactly one message box appeared.
                Assert.Equal("A senha e a confirmação não conferem.", Ui.Messages.Single());
                Assert.True(dialog.Visible);
                // The password is not copied to the user when the two entries differ.
                Assert.Null(user.Password);
            });
        }

        [Fact]
        public void CancelledPasswordAbortsCreation()
        {
            Hsm.Fresh();
            Ui.Run(() =>
            {
                User screen = Open();
                Ui.Call(screen, "btnNew_Click", null, EventArgs.Empty);
                Ui.Find<TextBox>(screen, "txtUser").Text = "pedro";
                // Cancelling the password dialog must stop the whole creation, so no user is
                // stored.
                Ui.Answer(f => Ui.Click(f, "btnCancel"));
                Ui.Call(screen, "btnSave_Click", null, EventArgs.Empty);
                Assert.Equal("Criação de usuário abortada.", Ui.Messages.Last());
                Assert.DoesNotContain(HSMDinamo.Instance.LoadSPBUsers(), u => u.UserName == "pedro");
            });
        }

        [Fact]
        public void ChangesOwnPassword()
        {
            Hsm.Fresh();
            Ui.Run(() =>
            {
                User screen = Open();
                Select(screen, "operador");
                Ui.Answer(f =>
                {
                    TypePassword(f, "nova4567", "nova4567");
                    Ui.Click(f, "btnOk");
                });
                Ui.Call(screen, "btnPassword_Click", null, EventArgs.Empty);
                Assert.Equal("Senha do usuário operador alterada.", Ui.Messages.Last());
            });
            // Hsm.Login disconnects before connecting, so this checks the old password against a
            // new connection.
            Assert.ThrowsAny<Exception>(() => Hsm.Login("operador", "senha123"));
            Hsm.Login("operador", "nova4567");
        }

        [Fact]
        public void BlocksAndUnblocksAUser()
        {
            Hsm.Fresh();
            NewUser("maria", "maria123");
            Ui.Run(() =>
            {
                User screen = Open();
                Select(screen, "maria");
                // The same menu handler blocks here and unblocks below.
                Ui.Call(screen, "tsmiBlockUser_Click", null, EventArgs.Empty);
                Assert.True(HSMDinamo.Instance.IsUserBlocked("maria"));
                // Image index 2 is the icon expected for a blocked user; index 0 is expected below
                // after unblocking.
                Assert.Equal(2, Ui.Find<ListView>(screen, "lvUsuario").Items["maria"].ImageIndex);
                // This failed login also ends operador's session, so operador logs in again before
                // unblocking.
                Assert.ThrowsAny<Exception>(() => Hsm.Login("maria", "maria123"));

                Hsm.Login("operador", "senha123");
                Select(screen, "maria");
                Ui.Call(screen, "tsmiBlockUser_Click", null, EventArgs.Empty);
                Assert.False(HSMDinamo.Instance.IsUserBlocked("maria"));
                Assert.Equal(0, Ui.Find<ListView>(screen, "lvUsuario").Items["maria"].ImageIndex);
            });
            Hsm.Login("maria", "maria123");
        }

        [Fact]
        public void AssignedEventTokenLogsInWithTheComputedCode()
        {
            // The seed is written as a hex string and turned into bytes by
            // Token.StringToByteArray.
            const string seed = "3132333435363738393031323334353637383930";
            Hsm.Fresh();
            NewUser("ana", "ana12345");
            Ui.Run(() =>
            {
                User screen = Open();
                Select(screen, "ana");
                Ui.Answer(f =>
                {
                    Ui.Find<RadioButton>(f, "rbEvent").Checked = true;
                    Ui.Find<TextBox>(f, "txtSeed").Text = seed;
                    Ui.Click(f, "btnOk");
                });
                Ui.Call(screen, "btn2Fator_Click", null, EventArgs.Empty);
                Assert.Equal("Token de evento atribuído ao usuário ana.", Ui.Messages.Last());
                Assert.True(Ui.Find<CheckBox>(screen, "chkUserToken").Checked);
            });
            // With a token assigned, the password alone must no longer be enough.
            Assert.ThrowsAny<Exception>(() => Hsm.Login("ana", "ana12345"));
            // Counter 0 gives the code expected for the first login after the event token is
            // assigned.
            Hsm.Login("ana", "ana12345", Hotp(Token.StringToByteArray(seed), 0));
        }

        [Fact]
        public void TrustAddedThenRemovedChangesTheTrustLists()
        {
            Hsm.Fresh();
            NewUser("ana", "ana12345");
            Ui.Run(() =>
            {
                User screen = Open();
                Select(screen, "operador");
                Ui.Answer(f =>
                {
                    // The new trustee is picked from the user list; chkRead alone is expected to
                    // store ACL 2.
                    Ui.Find<ComboBox>(f, "cmbUsers").SelectedItem = "ana";
                    Ui.Find<CheckBox>(f, "chkRead").Checked = true;
                    Ui.Click(f, "btnOk");
                });
                Ui.Call(screen, "btnAddPermission_Click", null, EventArgs.Empty);
                var trustee = Assert.Single(HSMDinamo.Instance.LoadUserTrusteeNamespace("operador"));
                Assert.Equal(("ana", 2), (trustee.UserName, trustee.ACL));
                Assert.Equal("operador", Assert.Single(HSMDinamo.Instance.LoadUserTrusterNamespace("ana")).UserName);

                // A trustee is left out of the list, so its rights are changed by typing its name.
                Ui.Answer(f =>
                {
                    Ui.Find<ComboBox>(f, "cmbUsers").Text = "ana";
                    Ui.Find<CheckBox>(f, "chkRead").Checked = true;
                    Ui.Find<CheckBox>(f, "chkUpdate").Checked = true;
                    Ui.Click(f, "btnOk");
                });
                Ui.Call(screen, "btnAddPermission_Click", null, EventArgs.Empty);
                // Read plus update is expected to store ACL 10 (2 | 8) on the single trustee
                // entry, replacing the first grant rather than adding a second.
                Assert.Equal(2 | 8, Assert.Single(HSMDinamo.Instance.LoadUserTrusteeNamespace("operador")).ACL);

                var trustees = Ui.Find<ListBox>(screen, "lstTrustees");
                // The trustee list is expected to be enabled once operador has a trustee.
                Assert.True(trustees.Enabled);
                trustees.SelectedIndex = 0;
                Ui.Call(screen, "btnRemovePermission_Click", null, EventArgs.Empty);
                // Removing the trust clears both sides: operador's trustees and ana's trusters.
                Assert.Empty(HSMDinamo.Instance.LoadUserTrusteeNamespace("operador"));
                Assert.Empty(HSMDinamo.Instance.LoadUserTrusterNamespace("ana"));
                Assert.Equal(0, trustees.Items.Count);
            });
        }
    }
}
