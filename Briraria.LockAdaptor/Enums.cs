/*
 * Enumerations that lock and licence records name by number or by member name, which the adaptors
 * parse case-insensitively.
 */
namespace Briraria.LockAdaptor
{
    public enum ApplicationType
    {
        /// <summary>
        /// None is 0, what an adaptor gives a record without APPLICATIONTYPE.
        /// </summary>
        None,
        Parkometer,
        School,
        Restaurant,
        WinService,
        ParkometerNewVersion,
        Bioka,
        Camera,
        Club,
        Mifare,
        WebKart,
        WinKartNew,
        WinServiceNew,
        PublicSystems,
        FaceManagement,
        Wintas,
        OfflinePose,
        SmsService,
        AccessControl,
        WinPay,
        SmartTraffic,
        TransportManagement,
        ClockTools,
        ParkometerService,
        GuardSystem,
        EtsEmployeeService,
        EtsEmployee,
        EtsEmployeeDesktop,
        EtsTimeAttendance,
        EtsTimeAttendanceDesktop,
        TimeAndAttendanceManager,
        SmsSender,
        KIOSK,
    }

    public enum LockType
    {
        /// <summary>
        /// LockTiny is 0, the default an adaptor gives a record without LOCKTYPE.
        /// </summary>
        LockTiny,
        LockUsb,
        LockRo,
        Hardware,
        KeyLicense,
        Safe,
    }

    /// <summary>
    /// Licensed is 3, the value a licence record writes as VERSIONTYPE=3.
    /// </summary>
    public enum VersionType
    {
        /// <summary>
        /// Numbering starts at 1, so default(VersionType), 0, names no member.
        /// </summary>
        Trial = 1,
        Expired = 2,
        Licensed = 3,
        Deactive = 4,
        Amani = 5,
    }

    public enum RepGen
    {
        Uknown,
        Repgen,
    }

    // The lock records carry these as numbers; no member is named by the code.
    public enum HardwareType { }

    public enum PersonelNumLimitationSystem { }

    public enum ParkometerModuleType { }

    public enum DongleErrorType { }
}
