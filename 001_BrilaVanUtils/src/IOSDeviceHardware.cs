/*
 * Identifies the device model. Version reads the hw.machine value through sysctlbyname in two
 * steps: first it asks for the length, then it fills a buffer of that length. It maps the
 * resulting string to an IOSHardware member. Exact model strings are matched first. Anything else
 * falls back to the number before the comma, once the iPhone, iPad, iPod or Watch prefix is
 * removed, and a second switch on that number picks the member. Strings that match neither switch,
 * and reads that return nothing, give Unknown.
 */
using System;
using System.Runtime.InteropServices;
using ObjCRuntime;

namespace BrilaVan.Utils
{
    public class IOSDeviceHardware
    {
        /// <summary>
        /// Members take their integer values from declaration order, so inserting a member shifts
        /// the values of every member after it.
        /// </summary>
        public enum IOSHardware
        {
            iPadMini2GCellularCDMAWiFi,
            iPadMini2GCellular,
            iPadMini2G,
            iPadMini2China,
            iPadMini3WiFi,
            iPadMini3Cellular,
            iPadMini3China,
            iPadAirCellular,
            iPadAir,
            iPadAir2WiFi,
            iPadAir2Cellular,
            iPhone5SGlobal,
            iPhone5SGSM,
            iPhone5CGlobal,
            iPhone5CGSM,
            iPhone6Plus,
            iPhone6,
            iPhone,
            iPhone3G,
            iPhone3GS,
            iPhone4,
            iPhone4RevA,
            iPhone4CDMA,
            iPhone4S,
            iPhone5GSM,
            iPhone5CDMAGSM,
            iPodTouch1G,
            iPodTouch2G,
            iPodTouch3G,
            iPodTouch4G,
            iPodTouch5G,
            iPad,
            iPad3G,
            iPad2,
            iPad2GSM,
            iPad2CDMA,
            iPad2RevA,
            iPadMini,
            iPadMiniGSM,
            iPadMiniCDMAGSM,
            iPad3,
            iPad3CDMA,
            iPad3GSM,
            iPad4,
            iPad4GSM,
            iPad4CDMAGSM,
            iPhoneSimulator,
            iPhoneRetinaSimulator,
            iPadSimulator,
            iPadRetinaSimulator,
            Unknown
        }

        /// <summary>
        ///     We need to use sysctlbyname to get the property "hw.machine" in order to determine the device model
        /// </summary>
        [DllImport("/usr/lib/libSystem.dylib", EntryPoint = "sysctlbyname")]
        internal static extern int sysctlbyname([MarshalAs(UnmanagedType.LPStr)] String property, IntPtr output, IntPtr oldLen, IntPtr newp, uint newlen);

        /// <summary>
        ///     A static "constant" of the property name that we want to fetch from sysctlbyname
        /// </summary>
        public const string HardwareProperty = "hw.machine";

        /// <summary>
        ///     A static accessor pointing to the Version of the device or Unknown
        /// </summary>
        public static IOSHardware Version
        {
            get
            {
                // Locks on the class's Type object, so concurrent callers do the native read and
                // the mapping one at a time.
                lock (typeof(IOSDeviceHardware))
                {
                    // Stays empty when the length query reports nothing, and that path ends in
                    // Unknown.
                    string hardwareModel = string.Empty;
                    // size_t is pointer-sized, so a block of IntPtr.Size bytes holds the length
                    // that sysctlbyname writes.
                    IntPtr lengthPtr = Marshal.AllocHGlobal(IntPtr.Size);
                    // With no output buffer, sysctlbyname only writes the number of bytes the
                    // value needs into lengthPtr.
                    sysctlbyname(HardwareProperty, IntPtr.Zero, lengthPtr, IntPtr.Zero, 0);
                    int length = Marshal.ReadIntPtr(lengthPtr).ToInt32();
                    if (length > 0)
                    {
                        // The second call fills a buffer of exactly the reported size, and
                        // PtrToStringAnsi reads it up to the first zero byte.
                        IntPtr ptr = Marshal.AllocHGlobal(length);
                        sysctlbyname(HardwareProperty, ptr, lengthPtr, IntPtr.Zero, 0);
                        hardwareModel = Marshal.PtrToStringAnsi(ptr);
                        Marshal.FreeHGlobal(ptr);
                    }
                    Marshal.FreeHGlobal(lengthPtr);

                    // Exact identifiers come first. For example, "iPhone7,2" returns iPhone6, and
                    // both "iPad4,2" and "iPad4,3" return iPadAirCellular.
                    switch (hardwareModel)
                    {
                        case "iPad4,8":
                            return IOSHardware.iPadMini3Cellular;

                        case "iPad4,7":
                            return IOSHardware.iPadMini3WiFi;

                        case "iPad4,6":
                            return IOSHardware.iPadMini2China;

                        case "iPad4,5":
                            return IOSHardware.iPadMini2GCellular;

                        case "iPad4,4":
                            return IOSHardware.iPadMini2G;

                        case "iPad4,3":
                            return IOSHardware.iPadAirCellular;

                        case "iPad4,2":
                            return IOSHardware.iPadAirCellular;

                        case "iPad4,1":
                            return IOSHardware.iPadAir;

                        case "iPad3,6":
                            return IOSHardware.iPad4CDMAGSM;

                        case "iPad3,5":
                            return IOSHardware.iPad4GSM;

                        case "iPhone7,2":
                            return IOSHardware.iPhone6;

                        case "iPhone7,1":
                            return IOSHardware.iPhone6Plus;

                        case "iPhone6,2":
                            return IOSHardware.iPhone5SGSM;

                        case "iPhone6,1":
                            return IOSHardware.iPhone5SGlobal;

                        case "iPhone5,4":
                            return IOSHardware.iPhone5CGSM;

                        case "iPhone5,3":
                            return IOSHardware.iPhone5CGlobal;

                        case "iPhone5,2":
                            return IOSHardware.iPhone5CDMAGSM;

                        case "iPhone5,1":
                            return IOSHardware.iPhone5GSM;

                        case "iPhone4,1":
                            return IOSHardware.iPhone4S;

                        case "iPhone3,1":
                            return IOSHardware.iPhone4RevA;

                        case "iPod4,1":
                            return IOSHardware.iPodTouch4G;

                        case "iPod3,1":
                            return IOSHardware.iPodTouch3G;

                        case "iPad3,4":
                            return IOSHardware.iPad4;

                        case "iPad3,3":
                            return IOSHardware.iPad3GSM;

                        case "iPad3,2":
                            return IOSHardware.iPad3CDMA;

                        case "iPad3,1":
                            return IOSHardware.iPad3;

                        // "iPad2,5" maps to iPadMini, while "iPad2,1" through "iPad2,4" all give
                        // iPad2.
                        case "iPad2,5":
                            return IOSHardware.iPadMini;

                        case "iPad2,4":
                            return IOSHardware.iPad2;

                        case "iPad2,3":
                            return IOSHardware.iPad2;

                        case "iPad2,2":
                            return IOSHardware.iPad2;

                        case "iPad2,1":
                            return IOSHardware.iPad2;
                    }

                    // -1 matches no case in the next switch, so it leads to Unknown.
                    int platform = -1;
                    if (length > 0)
                    {
                        // Keeps the text before the first comma and strips the family prefixes.
                        // For example, "iPhone8,1" misses the first switch, becomes "8", and the
                        // switch below returns iPhone4.
                        string[] parts = hardwareModel.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        // A prefix not in this list, or digits followed by other text, makes
                        // TryParse fail, so platform goes back to -1.
                        if (parts.Length == 0 || !int.TryParse(parts[0].Replace("iPhone", "").Replace("iPad", "").Replace("iPod", "").Replace("Watch", ""), out platform))
                            platform = -1;
                    }

                    // A number with no case here, such as 10, falls through to Unknown.
                    switch (platform)
                    {
                        case 13:
                            return IOSHardware.iPhone6;

                        case 12:
                            return IOSHardware.iPhone6Plus;

                        case 11:
                            return IOSHardware.iPad3G;

                        case 9:
                            return IOSHardware.iPhone4S;

                        case 8:
                            return IOSHardware.iPhone4;

                        case 7:
                            return IOSHardware.iPhone3GS;

                        case 6:
                            return IOSHardware.iPhone3G;

                        case 5:
                            return IOSHardware.iPhone;

                        case 3:
                            return IOSHardware.iPodTouch2G;

                        case 4:
                            return IOSHardware.iPodTouch3G;

                        case 2:
                            return IOSHardware.iPodTouch1G;
                    }

                    return IOSHardware.Unknown;
                }
            }
        }
    }
}
