/*
 * Test helpers that drive WinForms screens on a dedicated STA thread, answer the modal windows
 * those screens open, and reach private members by reflection. They also point the HSM client at a
 * fresh per-test store and open a session the way the login does, and build X.509 certificates
 * from a test CA. Ui keeps static state: queued answers, forms already handled, recorded
 * message-box texts and the first failure. Every test must therefore go through Ui.Run one at a
 * time, which the assembly-wide switch that turns off test parallelization ensures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SPBSecConsole.Tests
{
    /// <summary>
    /// Runs WinForms code on one STA thread and answers the modal windows it opens, in order.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Flags that find both public and private members, instance or static, for every
        /// reflection lookup below.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Answers are consumed first in, first out, one per new modal window, so they must be
        /// queued before the call that opens the window.
        /// </summary>
        static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        /// <summary>
        /// Each form is answered at most once; the set also lets Run dispose forms that have
        /// already closed and left Application.OpenForms.
        /// </summary>
        static readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// Only the first exception is kept, from either the body or an answer, and Run rethrows it
        /// on the test thread.
        /// </summary>
        static Exception failure;
        /// <summary>
        /// Text of every message box that Pump sees, in order; replaced with a new list at the
        /// start of each Run.
        /// </summary>
        public static List<string> Messages = new List<string>();

        public static void Answer(Action<Form> handler) { answers.Enqueue(handler); }

        /// <summary>
        /// Setting DialogResult on a modal form closes it and makes ShowDialog or MessageBox.Show
        /// return that result.
        /// </summary>
        public static void AnswerMessage(DialogResult result) { Answer(f => f.DialogResult = result); }

        /// <summary>Types the path into a Mono file dialog and presses its open/save button.</summary>
        public static void AnswerFile(string path)
        {
            Answer(f =>
            {
                // The handler receives the form that shows the dialog. Its private "owner" field
                // leads back to the FileDialog, whose private combo box and button are then driven
                // by field name.
                var dialog = (FileDialog)f.GetType().GetField("owner", Any).GetValue(f);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
            });
        }

        public static void Run(Action body)
        {
            // Clears the previous run's state before the thread starts, so no form or failure from
            // an earlier test leaks in.
            seen.Clear();
            Messages = new List<string>();
            failure = null;
            var thread = new Thread(() =>
            {
                // A Windows Forms timer ticks only while a message loop runs on this thread. That
                // happens inside any modal window the body opens, so Pump runs exactly while the
                // body is blocked on a dialog.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => Pump();
                timer.Start();
                try { body(); }
                catch (Exception ex) { failure = failure ?? ex; }
                finally
                {
                    timer.Stop();
                    // Disposes the forms still open and those already seen. The list is copied
                    // first because disposing changes OpenForms.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Concat(seen).ToList()) f.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The 120-second limit turns a dialog nobody closes into a TimeoutException instead of
            // a hung test run.
            bool ended = thread.Join(TimeSpan.FromSeconds(120));
            // Answers left unused are dropped so they cannot leak into the next test.
            answers.Clear();
            if (!ended)
                throw new TimeoutException("A janela modal não foi fechada.");
            // Rethrows with the original stack trace on the calling thread, so xUnit reports the
            // real assertion or error.
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        static void Pump()
        {
            // Copies the list because answering a form may open or close others while the loop
            // runs.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                // Skips non-modal and hidden forms, and any form already handled; seen.Add returns
                // false for a duplicate.
                if (!f.Modal || !f.Visible || !seen.Add(f)) continue;
                // Only message boxes carry the private msgbox_text field, so a non-null text tells
                // a message box apart from other dialogs.
                var text = f.GetType().GetField("msgbox_text", Any)?.GetValue(f) as string;
                if (text != null) Messages.Add(text);
                // The answer is taken now, in the order windows appear, not when the delegate
                // runs.
                var answer = answers.Count > 0 ? answers.Dequeue() : null;
                // Answered from the dialog's own loop, not inside the tick: Mono's timer does not tick
                // again while a tick runs, so a window opened by the answer would wait forever.
                f.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        // With no queued answer, a message box gets its leftmost button clicked
                        // and any other modal form is cancelled.
                        if (answer != null) answer(f);
                        else if (text != null) f.Controls.OfType<Button>().OrderBy(b => b.Left).First().PerformClick();
                        else f.DialogResult = DialogResult.Cancel;
                    }
                    catch (Exception ex)
                    {
                        failure = failure ?? ex;
                        // Cancelling after a failed answer ends the modal loop, so the body can
                        // finish and Run can report the failure.
                        f.DialogResult = DialogResult.Cancel;
                    }
                }));
            }
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all nested controls. First throws if no control has that name, and the cast
            // throws if the control is of another type.
            return (T)root.Controls.Find(name, true).First();
        }

        public static void Click(Control root, string buttonName) { Find<Button>(root, buttonName).PerformClick(); }

        public static object Call(object target, string method, params object[] args)
        {
            // Picks the first method with that name and parameter count, so overloads that share a
            // count are not told apart. The unwrapped inner exception is rethrown with its stack;
            // the trailing throw is never reached and only lets the catch end without a value.
            try { return target.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
        }

        /// <summary>
        /// GetType().GetField sees private fields declared on the runtime type, not those of its
        /// base classes; a missing field gives a NullReferenceException.
        /// </summary>
        public static T Get<T>(object target, string field) { return (T)target.GetType().GetField(field, Any).GetValue(target); }

        public static void Set(object target, string field, object value) { target.GetType().GetField(field, Any).SetValue(target, value); }

        /// <summary>A shown main window (the session is already open) to be the MdiParent of a screen under test.</summary>
        public static FrmMain Mdi()
        {
            // Shown on the caller's thread, so inside Run it is disposed with the other open
            // forms.
            var main = new FrmMain();
            main.Show();
            return main;
        }
    }

    /// <summary>Points the stand-in HSM at a new empty store and opens a session, as the login does.</summary>
    public static class Hsm
    {
        public static string Fresh(string user = "operador", string password = "senha123")
        {
            // The "N" format gives a GUID as 32 hex digits without dashes, so every call gets its
            // own directory; the directory is not deleted afterwards.
            string dir = Path.Combine(Path.GetTempPath(), "spbsec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The variable is set before Login, so the connection made next already sees the new
            // directory.
            Environment.SetEnvironmentVariable("DINAMO_STANDIN_DIR", dir);
            Login(user, password);
            return dir;
        }

        public static void Login(string user, string password, string pin = null)
        {
            // Any error from Disconnect, such as having no session, is ignored so Login always
            // starts from a new connection.
            try { HSMDinamo.Instance.Disconnect(); } catch (Exception) { }
            HSMDinamo.Instance.Ip = "localhost";
            // A wrong password, a blocked user or a missing PIN makes this throw; the tests rely
            // on that to check failed logins.
            HSMDinamo.Instance.Connect(user, password, pin);
            HSMDinamo.Instance.ResetObjects();
            // Fills FrmMain's static current user and both trust lists, which the screens read
            // instead of asking the HSM themselves.
            FrmMain.currentUser = HSMDinamo.Instance.GetUser(user);
            FrmMain.currentUser.Trustees = HSMDinamo.Instance.LoadUserTrusteeNamespace(user);
            FrmMain.currentUser.Trusters = HSMDinamo.Instance.LoadUserTrusterNamespace(user);
        }
    }

    /// <summary>A test RSFN certification authority (code 04) built with BouncyCastle, as Mono lacks CertificateRequest.</summary>
    public static class TestCa
    {
        /// <summary>
        /// One generator, one CA key pair and one CA name serve the whole process. The 2048-bit key
        /// is made once when the type first initializes, so every certificate here chains to the
        /// same issuer.
        /// </summary>
        static readonly SecureRandom random = new SecureRandom();
        static readonly AsymmetricCipherKeyPair caKey = NewKey();
        static readonly X509Name caName = new X509Name("CN=AC SPB-Serasa Teste, O=ICP-Brasil, C=BR");

        static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(random, 2048));
            return generator.GenerateKeyPair();
        }

        public static byte[] Sign(byte[] csr, DateTime notBefore, DateTime notAfter)
        {
            // Accepts a CSR as DER or PEM. PEM is detected by its "-----BEGIN" marker, the marker
            // lines are dropped, and each base64 line is trimmed so CRLF endings decode too.
            string text = Encoding.ASCII.GetString(csr);
            if (text.Contains("-----BEGIN"))
                csr = Convert.FromBase64String(string.Concat(text.Split('\n').Where(l => !l.StartsWith("-----")).Select(l => l.Trim())));
            var request = new Pkcs10CertificationRequest(csr);
            return Build(request.GetCertificationRequestInfo().Subject, request.GetPublicKey(), notBefore, notAfter);
        }

        public static byte[] Issue(string subject, DateTime notBefore, DateTime notAfter)
        {
            // The subject string is parsed by .NET's X500DistinguishedName and its raw DER is
            // handed to BouncyCastle as an X509Name.
            var name = X509Name.GetInstance(new System.Security.Cryptography.X509Certificates.X500DistinguishedName(subject).RawData);
            // A new key pair per certificate; its private half is discarded, so the certificate
            // can be parsed and validated but not used to sign.
            return Build(name, NewKey().Public, notBefore, notAfter);
        }

        static byte[] Build(X509Name subject, AsymmetricKeyParameter key, DateTime notBefore, DateTime notAfter)
        {
            var generator = new X509V3CertificateGenerator();
            // A random 72-bit value plus one gives a serial from 1 to 2^72, so it is never zero or
            // negative.
            generator.SetSerialNumber(new BigInteger(72, random).Add(BigInteger.One));
            generator.SetIssuerDN(caName);
            generator.SetSubjectDN(subject);
            // Both validity limits are turned to UTC first, so local DateTime values give the
            // intended instants.
            generator.SetNotBefore(notBefore.ToUniversalTime());
            generator.SetNotAfter(notAfter.ToUniversalTime());
            generator.SetPublicKey(key);
            return generator.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private, random)).GetEncoded();
        }

        public static string Pem(byte[] der, string label)
        {
            // InsertLineBreaks wraps the base64 at 76 characters with CRLF, and Sign strips those
            // line ends again when it reads the text back.
            return string.Format("-----BEGIN {0}-----\n{1}\n-----END {0}-----\n", label, Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks));
        }
    }
}
