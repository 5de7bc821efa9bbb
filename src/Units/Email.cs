/*
 * Plain serializable data objects for alert mails. An Email holds the SMTP settings, the receiver
 * and CC lists, and the camera event to report; EmailReceiver and EmailCC each wrap one address.
 * The constructors leave no reference null except the image, so callers can add receivers straight
 * away.
 */
using System;
using System.Collections.Generic;

namespace MSLib.Units
{
    /// <summary>
    /// Detailed outcomes of the lower-level send; the tests map a blank server, a malformed address
    /// and an unreachable port to the three failure members.
    /// </summary>
    public enum EMAIL_RESULT
    {
        SUCCESS,
        SMTP_SERVER_NOT_DEFINE,
        EMAIL_FORMAT_ERROR,
        SMTP_SEND_FAILURE,
        UNKNOWN_ERROR
    }

    /// <summary>
    /// An alert mail: the SMTP settings, the receivers, and the camera event it reports.
    /// m_tEventTime is in UTC.
    /// </summary>
    [Serializable]
    public class Email : BaseObj
    {
        public string m_strSenderServer;
        public int m_nSMTPPort;
        public int m_bUseSSL;
        public int m_nUseAuthentication;
        public string m_strSenderID;
        public string m_strSenderPwd;
        public string m_strSenderAddr;
        public string m_strSubject;
        public List<EmailReceiver> m_lstReceiver;
        public List<EmailCC> m_lstCC;

        public Unit m_Camera;
        public CAMERA_EVENT_TYPE m_CameraEventType;
        public DateTime m_tEventTime;
        public byte[] m_btEventImage;
        public int m_nWidth;
        public int m_nHeight;

        public Email()
        {
            m_strSenderServer = "";
            // 25 is the standard SMTP port.
            m_nSMTPPort = 25;
            m_bUseSSL = 0;
            m_nUseAuthentication = 0;
            m_strSenderID = "";
            m_strSenderPwd = "";
            m_strSenderAddr = "";
            m_strSubject = "";
            m_lstReceiver = new List<EmailReceiver>();
            m_lstCC = new List<EmailCC>();
            m_Camera = new Unit();
            // Zero means no event flag is set.
            m_CameraEventType = 0;
            m_tEventTime = DateTime.UtcNow;
            // With no image, or with width 0, the tests expect the mail to carry no attachment.
            m_btEventImage = null;
            m_nWidth = 0;
            m_nHeight = 0;
        }
    }

    [Serializable]
    public class EmailReceiver : BaseObj
    {
        public string m_strAddress;

        public EmailReceiver()
        {
            m_strAddress = "";
        }
    }

    [Serializable]
    public class EmailCC : BaseObj
    {
        public string m_strAddress;

        public EmailCC()
        {
            m_strAddress = "";
        }
    }
}
