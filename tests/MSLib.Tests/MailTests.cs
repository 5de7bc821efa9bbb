/*
 * Sends mails through MailSender to a real SMTP server started for the test class and checks what
 * lands in its mailbox folder. It covers headers, body text, the event image attachment, the test
 * mail, results under concurrent calls and the mapping of failures. SmtpServer is an xUnit class
 * fixture, so one server and mailbox serve every test here. That is why each test starts by
 * emptying the mailbox's new folder and why Received expects exactly one mail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using MSLib.Network.Mail;
using MSLib.Units;
using Xunit;

namespace MSLib.Tests
{
    /// <summary>
    /// A real SMTP server on loopback (Debian's python3-aiosmtpd) that drops each mail into a maildir.
    /// </summary>
    public class SmtpServer : IDisposable
    {
        public readonly int Port;
        /// <summary>
        /// A unique folder name keeps separate runs from sharing a mailbox.
        /// </summary>
        public readonly string MailDir = Path.Combine(Path.GetTempPath(), "mslib-maildir-" + Guid.NewGuid());
        private readonly Process m_server;

        public SmtpServer()
        {
            Port = FreePort();
            // The Mailbox handler stores each delivered mail as a file in MailDir's new folder.
            m_server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + MailDir) { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart (about 10 seconds), until a connection is
            // accepted, so no test sends before the server listens.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("aiosmtpd did not start");
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once and the
            // number returned for reuse.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The process is stopped before its folder is deleted.
            m_server.Kill();
            m_server.WaitForExit();
            Directory.Delete(MailDir, true);
        }
    }

    public class MailTests : RootTest, IClassFixture<SmtpServer>
    {
        private readonly SmtpServer m_smtp;

        public MailTests(SmtpServer smtp)
        {
            m_smtp = smtp;
            // Mail left by an earlier test in the class would break Received's single-file
            // expectation.
            foreach (string file in Directory.GetFiles(Path.Combine(smtp.MailDir, "new")))
                File.Delete(file);
        }

        private Email NewEmail(int port)
        {
            Email mail = new Email();
            mail.m_strSenderServer = "127.0.0.1";
            mail.m_nSMTPPort = port;
            mail.m_strSenderAddr = "recorder@example.com";
            mail.m_strSubject = "Camera event";
            mail.m_lstReceiver.Add(new EmailReceiver() { m_strAddress = "guard1@example.com" });
            mail.m_lstReceiver.Add(new EmailReceiver() { m_strAddress = "guard2@example.com" });
            mail.m_lstCC.Add(new EmailCC() { m_strAddress = "chief@example.com" });
            // The camera name and the event flags feed the event body.
            mail.m_Camera = new Unit() { m_nType = UNIT_TYPE.CAMERA, m_strName = "Lobby" };
            // Two flags, so the body must list each one.
            mail.m_CameraEventType = CAMERA_EVENT_TYPE.MOTION | CAMERA_EVENT_TYPE.ALARM;
            mail.m_tEventTime = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            mail.m_btEventImage = new byte[] { 0xFF, 0xD8, 0x01, 0x02, 0xFF, 0xD9 };
            mail.m_nWidth = 640;
            mail.m_nHeight = 480;
            return mail;
        }

        private string Received()
        {
            string dir = Path.Combine(m_smtp.MailDir, "new");
            // Waits up to 5 seconds for delivery; Single then fails if no mail or several mails
            // arrived.
            for (int i = 0; i < 50 && Directory.GetFiles(dir).Length == 0; i++)
                Thread.Sleep(100);
            // Line endings are normalized to LF so the assertions and Attachment's regex can use
            // \n.
            return File.ReadAllText(Directory.GetFiles(dir).Single()).Replace("\r\n", "\n");
        }

        /// <summary>
        /// The attachment's file name and bytes, or null when the mail has none.
        /// </summary>
        private static Tuple<string, byte[]> Attachment(string mail)
        {
            // Case-insensitive so header capitalization doesn't matter; the Base64 body is taken
            // lazily up to the first blank line after the part headers.
            Match m = Regex.Match(mail, @"content-disposition: attachment;.*filename=(\S+)\n\n([A-Za-z0-9+/=\n]+?)\n\n", RegexOptions.IgnoreCase);
            return m.Success ? Tuple.Create(m.Groups[1].Value, Convert.FromBase64String(m.Groups[2].Value)) : null;
        }

        [Fact]
        public void EventMailArrivesWithItsImage()
        {
            Email mail = NewEmail(m_smtp.Port);
            Assert.Equal(RES_CODE.NOERR, MailSender.SendMail(mail, false));

            string text = Received();
            // The mail shows the UTC event time converted to local time.
            DateTime local = TimeZone.CurrentTimeZone.ToLocalTime(mail.m_tEventTime);
            Assert.Contains("From: recorder@example.com", text);
            // Receivers are joined with a comma and a space, in the order they were added.
            Assert.Contains("To: guard1@example.com, guard2@example.com", text);
            Assert.Contains("Cc: chief@example.com", text);
            Assert.Contains("Subject: Camera event", text);
            Assert.Contains("Camera Name  :  Lobby", text);
            // Each set flag is listed on its own indented line, MOTION before ALARM.
            Assert.Contains("  MOTION\n  ALARM\n", text);
            Assert.Contains("Event Time  :  " + local.ToString("yyyy-MM-dd HH:mm:ss"), text);

            var attachment = Attachment(text);
            // The attachment is named by the local event time to the second plus an event suffix;
            // for MOTION | ALARM the suffix is ALARM.
            Assert.Equal(local.ToString("yyyyMMddHHmmss") + "_ALARM.jpg", attachment.Item1);
            // The decoded attachment must equal the original bytes.
            Assert.Equal(mail.m_btEventImage, attachment.Item2);
        }

        [Fact]
        public void TestMailCarriesTheTimeOfSending()
        {
            Email mail = NewEmail(m_smtp.Port);
            DateTime before = DateTime.Now.AddSeconds(-1);
            // A test mail overwrites m_tEventTime with the sending time, which the range check
            // expects in local time.
            Assert.Equal(RES_CODE.NOERR, MailSender.SendMail(mail, true));

            Assert.InRange(mail.m_tEventTime, before, DateTime.Now.AddSeconds(1));
            string text = Received();
            Assert.Contains("Recording Server Mail Test", text);
            // The test body prints that time without conversion and leaves out the camera.
            Assert.Contains("Test Time : " + mail.m_tEventTime.ToString("yyyy-MM-dd HH:mm:ss"), text);
            Assert.DoesNotContain("Lobby", text);
        }

        [Fact]
        public void NoImageOrNoWidthMeansNoAttachment()
        {
            Email mail = NewEmail(m_smtp.Port);
            mail.m_btEventImage = null;
            Assert.Equal(RES_CODE.NOERR, MailSender.SendMail(mail, false));
            Assert.Null(Attachment(Received()));

            foreach (string file in Directory.GetFiles(Path.Combine(m_smtp.MailDir, "new")))
                File.Delete(file);
            mail = NewEmail(m_smtp.Port);
            // Width 0 alone drops the attachment, even with an image present.
            mail.m_nWidth = 0;
            Assert.Equal(RES_CODE.NOERR, MailSender.SendMail(mail, false));
            Assert.Null(Attachment(Received()));
        }

        [Fact]
        public void MailsSentAtOnceKeepTheirOwnServers()
        {
            bool done = false;
            RES_CODE[] toServer = new RES_CODE[20];
            List<RES_CODE> toNone = new List<RES_CODE>();
            // The second thread keeps sending with an empty server while the main thread sends 20
            // mails to the real one. If a call picked up another call's server, a mail would
            // succeed or fail on the wrong side. The 100000 cap bounds the loop.
            Thread other = new Thread(() =>
            {
                while (!done && toNone.Count < 100000)
                {
                    Email mail = NewEmail(m_smtp.Port);
                    mail.m_strSenderServer = "";
                    toNone.Add(MailSender.SendMail(mail, true));
                }
            });
            other.Start();
            for (int i = 0; i < toServer.Length; i++)
                toServer[i] = MailSender.SendMail(NewEmail(m_smtp.Port), true);
            done = true;
            other.Join();

            Assert.All(toServer, res => Assert.Equal(RES_CODE.NOERR, res));
            Assert.All(toNone, res => Assert.Equal(RES_CODE.ERR_EMAIL_SEND_FAIL, res));
            // Exactly the 20 mails sent to the server arrive, none from the empty-server thread.
            Assert.Equal(toServer.Length, Directory.GetFiles(Path.Combine(m_smtp.MailDir, "new")).Length);
        }

        [Fact]
        public void FailuresBecomeEmailResults()
        {
            // Each case pairs the Email overload, which reports any failure as
            // ERR_EMAIL_SEND_FAIL, with a string-overload call right after it that must give the
            // matching EMAIL_RESULT.
            Email mail = NewEmail(m_smtp.Port);
            // A blank server counts as undefined.
            mail.m_strSenderServer = " ";
            Assert.Equal(RES_CODE.ERR_EMAIL_SEND_FAIL, MailSender.SendMail(mail, false));
            Assert.Equal(EMAIL_RESULT.SMTP_SERVER_NOT_DEFINE, MailSender.SendMail("recorder@example.com", new List<string> { "guard1@example.com" }, new List<string>(), "s", "b", "", null, 0));

            mail = NewEmail(m_smtp.Port);
            mail.m_strSenderAddr = "not an address";
            Assert.Equal(RES_CODE.ERR_EMAIL_SEND_FAIL, MailSender.SendMail(mail, false));
            Assert.Equal(EMAIL_RESULT.EMAIL_FORMAT_ERROR, MailSender.SendMail("not an address", new List<string> { "guard1@example.com" }, new List<string>(), "s", "b", "", null, 0));

            // A fresh free port has no listener, so the connection fails.
            mail = NewEmail(SmtpServer.FreePort());
            Assert.Equal(RES_CODE.ERR_EMAIL_SEND_FAIL, MailSender.SendMail(mail, false));
            Assert.Equal(EMAIL_RESULT.SMTP_SEND_FAILURE, MailSender.SendMail("recorder@example.com", new List<string> { "guard1@example.com" }, new List<string>(), "s", "b", "", null, 0));
        }
    }
}
