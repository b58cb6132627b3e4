// A stand-in for the Tiny dongle's driver (the TINYLib COM object of Tiny.ocx) that TinyLock drives.
// No dongle can be attached here: it always reports error code 1, "lock not found", and nothing changes that.
namespace TINYLib
{
    public class Tiny
    {
        public bool ShowTinyInfo { get; set; }
        public bool Initialize { get; set; }
        public string UserPassWord { get; set; }
        // 1 is the code TinyLock.CheckForError reads as "lock not found".
        public short TinyErrCode => 1;
        public string SpecialID => string.Empty;
        public string SerialNumber => string.Empty;

        public void DisconnectFromTinyHID()
        {
        }
    }
}
