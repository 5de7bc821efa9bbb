/*
 * Builds and sends plain-text alert mails over SMTP, with an optional JPEG attachment.
 * SendMail(Email, bool) copies the server, port, SSL and login settings from the Email into static
 * state. It builds the body and attachment name from the event flags and time, then calls the
 * eight-argument SendMail. That overload reads the static state, opens one SmtpClient for the call
 * and maps any exception to an EMAIL_RESULT, which the outer method turns into a RES_CODE. Calling
 * the eight-argument overload directly uses whatever settings the last outer call left behind.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.IO;
using System.Runtime.CompilerServices;

using MSLib;
using MSLib.Units;
using MSLib.Diagnostics;
using System.Linq;

namespace MSLib.Network.Mail
{
    /// <summary>
    /// Sends event and test alert mails over SMTP. Settings live in static fields that each
    /// SendMail(Email, bool) call overwrites before the inner send, so those calls run one at a time.
    /// </summary>
    public static class MailSender
    {
        /// <summary>
        /// Default SMTP port until the first SendMail(Email, bool) call; each such call replaces it
        /// with the Email's m_nSMTPPort before sending.
        /// </summary>
        private static int port = 25;														  // SMTP Port
        private static bool useSSL = false;													 // Use SSL
        /// <summary>
        /// Cleared at the start of each eight-argument send that gets past the server check, and
        /// set to the caught exception's full text on failure, so it describes only the latest
        /// attempt that reached the client.
        /// </summary>
        private static string errorMessage = "";												   // Error에 대한 내용
        /// <summary>
        /// Never assigned or read; the credentials actually used come from id and password when
        /// authentication is on.
        /// </summary>
        private static ICredentialsByHost credential = CredentialCache.DefaultNetworkCredentials;
        /// <summary>
        /// Login values are only replaced when the Email asks for authentication; otherwise they
        /// keep the previous call's values but are not sent, because useAuthentication is false.
        /// </summary>
        private static string id = "";												  // Authentication의 ID
        private static string password = "";												// Authentication의 암호
        private static bool useAuthentication = false;										// Use Authentication

        /// <summary>
        /// Read by the eight-argument SendMail, which refuses to send when it is null, empty or
        /// whitespace; the outer SendMail sets it from the Email on every call.
        /// </summary>
        public static string smtpServer { get; set; }

        /// <summary>
        /// Synchronized on a static method locks on the MailSender type, so the settings-then-send
        /// sequence is atomic against other outer calls, but not against direct calls to the
        /// unsynchronized overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static RES_CODE SendMail(Email eMail, bool test)
        {
            smtpServer = eMail.m_strSenderServer;
            // Only the address strings are kept; the inner overload adds each one to To or CC.
            List<string> to = new List<string>(eMail.m_lstReceiver.Select(obj => obj.m_strAddress));

            List<string> cc = new List<string>(eMail.m_lstCC.Select(obj => obj.m_strAddress));

            // Only the value 1 turns authentication on; any other value, including 0, sends no
            // credentials.
            if (eMail.m_nUseAuthentication == 1)
            {
                id = eMail.m_strSenderID;
                password = eMail.m_strSenderPwd;
                useAuthentication = true;
            }
            else
            {
                useAuthentication = false;
            }

            // Description gets one indented line per set flag, in the fixed order below. evtType
            // is used only in the attachment name and ends as the last match among MOTION, AUDIO,
            // ALARM, VIDEOLOSS and FACE_DETECTION; the IV flags add lines but leave it alone. For
            // MOTION plus ALARM, the text lists MOTION then ALARM and evtType is ALARM; for
            // IV_ENTERING alone, evtType stays INTELLIGENT_VIDEO.
            string Description = "";
            string evtType = "INTELLIGENT_VIDEO";

            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.MOTION) != 0)
            {
                Description += "  MOTION\r\n";
                evtType = "MOTION";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.AUDIO) != 0)
            {
                Description += "  AUDIO_DETECTION\r\n";
                evtType = "AUDIO_DETECTION";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.ALARM) != 0)
            {
                Description += "  ALARM\r\n";
                evtType = "ALARM";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.VIDEOLOSS) != 0)
            {
                Description += "  VIDEOLOSS\r\n";
                evtType = "VIDEOLOSS";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.IV_APPEARING) != 0)
            {
                Description += "  INTELLIGENT_VIDEO_APPEARING\r\n";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.IV_DISAPPEARING) != 0)
            {
                Description += "  INTELLIGENT_VIDEO_DISAPPEARING\r\n";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.IV_ENTERING) != 0)
            {
                Description += "  INTELLIGENT_VIDEO_ENTERING\r\n";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.IV_EXITING) != 0)
            {
                Description += "  INTELLIGENT_VIDEO_EXITING\r\n";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.IV_PASSING) != 0)
            {
                Description += "  INTELLIGENT_VIDEO_PASSING\r\n";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.IV_SCENE_CHANGE) != 0)
            {
                Description += "  INTELLIGENT_VIDEO_CHANGE\r\n";
            }
            if ((eMail.m_CameraEventType & CAMERA_EVENT_TYPE.FACE_DETECTION) != 0)
            {
                Description += "  FACE_DETECTION\r\n";
                evtType = "FACE_DETECTION";
            }
            // With no recognized flag set, the body still lists NONE, so the Event Type block is
            // never empty.
            if (Description == "")
            {
                Description += "  NONE\r\n";
            }

            // The same local time drives both the body text and the attachment name, so the two
            // agree.
            DateTime tLocal = TimeZone.CurrentTimeZone.ToLocalTime(eMail.m_tEventTime);
            string body = "";

            // A test mail overwrites the caller's m_tEventTime with the current local time and
            // ignores the camera and event flags.
            if (test) 
            {
                // 테스트 이벤트 메일 내용
                eMail.m_tEventTime = TimeZone.CurrentTimeZone.ToLocalTime(DateTime.UtcNow);
                // The test time also feeds the attachment name, so a test mail with an image gets
                // the current time plus the evtType derived from the flags.
                tLocal = eMail.m_tEventTime;
                body = string.Format("Recording Server Mail Test\r\n\r\n Test Time : {0}", tLocal.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                // 실제 이벤트 메일 내용 
                body = string.Format("Camera Name  :  {0} \r\n\r\nEvent Type  :\r\n{1}\r\nEvent Time  :  {2}",
                    eMail.m_Camera.m_strName,
                    Description,
                    tLocal.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            // Attachment File
            string AttachFilename = "";
            // size stays 0 and AttachFilename stays empty unless an image is present; an empty
            // name tells the inner send to skip the attachment.
            int size = 0;

            // Width and height are only checked for being positive; the bytes are attached as they
            // are and labelled JPEG. The name follows yyyyMMddHHmmss_evtType.jpg, so a motion
            // event ends in _MOTION.jpg.
            if (eMail.m_btEventImage != null && eMail.m_nWidth > 0 && eMail.m_nHeight > 0)
            {
                try
                {
                    // size is the full buffer length, so the whole image array is attached.
                    size = eMail.m_btEventImage.Length;

                    AttachFilename = string.Format("{0}_{1}.jpg", tLocal.ToString("yyyyMMddHHmmss"), evtType);
                }
                catch (Exception ex)
                {
                    SOLRALIXDebug.WriteLine("[SolralixLig][MailSender][SenderMail] Get Create JPG File Error : " + ex.ToString(), "NULL", "NULL", Level.DEBUG);
                }
            }

            // Port and SSL are written just before the inner send that reads them; m_bUseSSL must
            // equal 1 to enable SSL.
            port = eMail.m_nSMTPPort;
            useSSL = eMail.m_bUseSSL == 1;

            // Any result other than SUCCESS, including a missing server, collapses to
            // ERR_EMAIL_SEND_FAIL; the specific cause shows only in errorMessage and the debug
            // log.
            if (SendMail(eMail.m_strSenderAddr, to, cc, eMail.m_strSubject, body, AttachFilename, eMail.m_btEventImage, size) == EMAIL_RESULT.SUCCESS)
            {
                return RES_CODE.NOERR;
            }
            else
            {
                return RES_CODE.ERR_EMAIL_SEND_FAIL;
            }
        }

        /// <summary>
        /// Takes addresses and content as arguments, but server, port, SSL and credentials from the
        /// static fields. Exceptions inside the try block become a status code instead of
        /// propagating; a null attachFile, for example, ends as UNKNOWN_ERROR. When attachFile is
        /// set, size must not exceed imageArray's length.
        /// </summary>
        public static EMAIL_RESULT SendMail(string from, List<string> to, List<string> cc, string subject, string body, string attachFile, byte[] imageArray, int size)
        {
            // Checked before any client is built, so an unset server returns
            // SMTP_SERVER_NOT_DEFINE and leaves errorMessage holding the previous call's text.
            if (smtpServer == null || smtpServer.Trim() == "")
            {
                return EMAIL_RESULT.SMTP_SERVER_NOT_DEFINE;
            }

            EMAIL_RESULT result = EMAIL_RESULT.SUCCESS;
            errorMessage = "";

            SmtpClient smtpClient = null;

            try
            {
                MailMessage message = new MailMessage();

                // A fresh client for each call, released in finally whether or not the send
                // succeeds.
                smtpClient = new SmtpClient(smtpServer, port);

                // Both branches turn off the process's default credentials; only EnableSsl
                // differs.
                if (useSSL)
                {
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.EnableSsl = true;
                }
                else
                {
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.EnableSsl = false;
                }

                // Without authentication no Credentials are assigned, so the client sends none.
                if (useAuthentication == true)
                {
                    smtpClient.Credentials = new NetworkCredential(id, password);
                }

                // Malformed sender or recipient addresses throw FormatException here or in the Add
                // calls, which the first catch maps to EMAIL_FORMAT_ERROR.
                message.From = new MailAddress(from);
                to.ForEach(obj => message.To.Add(obj));
                cc.ForEach(obj => message.CC.Add(obj));
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = false;
                Attachment attachment = null;

                // An empty or whitespace name means no image, and attachment stays null.
                if (attachFile.Trim() != "")
                {
                    // The stream wraps the first size bytes of imageArray without copying them.
                    MemoryStream ms = new MemoryStream(imageArray, 0, size);

                    ContentType ct = new ContentType();
                    ct.MediaType = "image/jpeg";

                    // ct.Name supplies the file name that mail clients show for the attachment.
                    ct.Name = attachFile;

                    attachment = new Attachment(ms, ct);
                    ContentDisposition disposition = attachment.ContentDisposition;

                    // Size is the byte count of the attached image.
                    disposition.Size = size;

                    message.Attachments.Add(attachment);
                }

                smtpClient.Send(message);

                // Disposing the attachment also closes its MemoryStream.
                if (attachment != null)
                    attachment.Dispose();
            }
            catch (FormatException ex)
            {
                // Each caught type maps to its own result code; the general catch takes everything
                // else.
                result = EMAIL_RESULT.EMAIL_FORMAT_ERROR;
                errorMessage = ex.ToString();
                SOLRALIXDebug.WriteLine("[MSLib][MailSender][SendMail] FormatException : " + ex.ToString(), "NULL", "NULL", Level.DEBUG);
            }
            catch (SmtpException ex)
            {
                result = EMAIL_RESULT.SMTP_SEND_FAILURE;
                errorMessage = ex.ToString();
                SOLRALIXDebug.WriteLine("[MSLib][MailSender][SendMail] SmtpException : " + ex.ToString(), "NULL", "NULL", Level.DEBUG);
            }
            catch (Exception ex)
            {
                result = EMAIL_RESULT.UNKNOWN_ERROR;
                errorMessage = ex.ToString();
                SOLRALIXDebug.WriteLine("[MSLib][MailSender][SendMail] Exception : " + ex.ToString(), "NULL", "NULL", Level.DEBUG);
            }
            finally
            {
                if (smtpClient != null)
                    smtpClient.Dispose();
            }

            // SUCCESS only if Send returned without an exception.
            return result;
        }

    }
}
