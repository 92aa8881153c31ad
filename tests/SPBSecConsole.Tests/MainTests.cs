/*
 * Drives the Login form for "operador": a wrong password first, then the right one. After login,
 * FrmMain.currentUser must reflect the read permission "banco" granted beforehand. Both the HSM
 * connection and FrmMain.currentUser are global, so the test disconnects and clears the user
 * before showing the form.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace SPBSecConsole.Tests
{
    public class MainTests
    {
        [Fact]
        public void LoginRetriesAfterWrongPasswordAndLoadsTrusters()
        {
            // "banco" grants "operador" read over its namespace, so operador has one truster.
            Hsm.Fresh();
            HSMDinamo.Instance.CreateUser(new SPBUser { UserName = "banco", Password = "senha456" });
            Hsm.Login("banco", "senha456");
            // Run while "banco" is logged in, so the grant comes from banco.
            HSMDinamo.Instance.UpdateTrustPermissionsUser(new SPBUser { UserName = "operador", ACL = 2 });
            HSMDinamo.Instance.Disconnect();
            // Cleared so the Null check after the failed attempt means something.
            FrmMain.currentUser = null;

            Ui.Run(() =>
            {
                var login = new Login();
                Ui.Find<TextBox>(login, "txtUser").Text = "operador";
                Ui.Find<TextBox>(login, "txtPassword").Text = "errada";
                Ui.Call(login, "btnOk_Click", null, EventArgs.Empty);
                Assert.Null(FrmMain.currentUser);
                // DialogResult None keeps the form open for a retry.
                Assert.Equal(DialogResult.None, login.DialogResult);

                Ui.Find<TextBox>(login, "txtPassword").Text = "senha123";
                Ui.Call(login, "btnOk_Click", null, EventArgs.Empty);
                Assert.Equal(DialogResult.OK, login.DialogResult);
            });

            // Read after Ui.Run: the only message is Connect's 1001 error for the wrong password.
            Assert.Equal("1001 - Connect:Usuário ou senha inválidos", Assert.Single(Ui.Messages));
            Assert.Equal("operador", FrmMain.currentUser.UserName);
            Assert.True(FrmMain.currentUser.IsOperator);
            Assert.Equal("banco", Assert.Single(FrmMain.currentUser.Trusters).UserName);
            Assert.Empty(FrmMain.currentUser.Trustees);
        }
    }
}
