/*
 * Declares the enumerations shared across the units library, plus the registry path constant for
 * the device tables. Members without explicit values are numbered from 0 in declaration order, so
 * inserting or reordering members changes any number stored or sent for them.
 */
using System;

namespace MSLib.Units
{
    public enum BASE_OBJ_TYPE
    {
        NONE,
        UNIT,
        CONTROL,
        REQUEST,
        EVENT,
        MEDIA
    }

    public enum UNIT_TYPE
    {
        NONE,
        CAMERA,
        MASTER_SERVER,
        STORAGE_SERVER
    }

    // 송신 Protocol Type (WVNP / MSFTP)
    public enum SOLRALIX_PROTOCOL_TYPE
    {
        WVNP,
        MSFTP
    }

    /// <summary>
    /// NOERR is 0, the default value of a RES_CODE field.
    /// </summary>
    public enum RES_CODE
    {
        NOERR,
        ERR_EMAIL_SEND_FAIL
    }

    public enum QUERY_MODE
    {
        NONE_MODE
    }

    public enum CLIENT_PROTOCOL_TYPE
    {
        TCP
    }

    public enum MEDIA_CONTROL
    {
        STOP,
        TALK_STOP
    }

    public enum REC_FRAME_TYPE
    {
        ALL_FRAMES
    }

    public enum DRIVE_TYPE
    {
        UNKNOWN
    }

    public enum DISK_STATUS
    {
        RELEASE
    }

    public enum FORMAT_STATUS
    {
        FORMATTED
    }

    public enum DISPLAY_OPTION
    {
        WARNING_WRITE_BANDWIDTH_EXCEED
    }

    public enum SERVER_MODE
    {
        MAIN
    }

    // 메일로 알리는 카메라 이벤트 (여러 개를 OR로 조합)
    [Flags]
    public enum CAMERA_EVENT_TYPE
    {
        /// <summary>
        /// Each member is a distinct bit, so MOTION | ALARM is 0x0005 and each flag can be tested
        /// on its own.
        /// </summary>
        MOTION = 0x0001,
        AUDIO = 0x0002,
        ALARM = 0x0004,
        VIDEOLOSS = 0x0008,
        IV_APPEARING = 0x0010,
        IV_DISAPPEARING = 0x0020,
        IV_ENTERING = 0x0040,
        IV_EXITING = 0x0080,
        IV_PASSING = 0x0100,
        IV_SCENE_CHANGE = 0x0200,
        FACE_DETECTION = 0x0400
    }

    public enum EVENT_TYPE { NONE }
    public enum SUB_EVENT_TYPE { NONE }
    public enum REQ_TYPE { NONE }
    public enum SUB_REQ_TYPE { NONE }
    public enum MAN_TYPE { NONE }
    public enum STREAM_TYPE { NONE }
    public enum MEDIA_TYPE { NONE }
    public enum FRAME_TYPE { NONE }
    public enum UNIT_CAP { NONE }
    public enum PTZ_CAP { NONE }
    public enum PLAY_CAP { NONE }
    public enum PLAY_SPEED_CAP { NONE }
    public enum DRIVE_INDEX { NONE }
    public enum RECORD_TYPE { NONE }
    public enum IV_EVENT_TYPE { NONE }
    public enum PTZ_COMMAND { NONE }
    public enum PTZ_ACTION { NONE }

    /// <summary>
    /// The tests repeat this key literal when reading the written xns.reg, so any change here must
    /// be matched there.
    /// </summary>
    public static class DEF_NETWORK
    {
        // xns.reg의 Device ID / Vendor 키가 들어가는 레지스트리 경로
        public const string XNS_REG_LONG_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\XNS";
    }
}
