// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;

namespace UnityEngine
{
    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, Thai = 36, ChineseSimplified = 40, ChineseTraditional = 41 }

    // Fixed answers of a desktop PC, so runs repeat; the identifier is stable per machine.
    public static class SystemInfo
    {
        static string s_Id;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                    using (var sha = System.Security.Cryptography.SHA1.Create())
                        s_Id = BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant();
                return s_Id;
            }
        }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return "PC"; } }
        public static string operatingSystem { get { return "Windows 7 Service Pack 1 (6.1.7601) 64bit"; } }
        public static string processorType { get { return "Intel(R) Core(TM) i5 CPU"; } }
        public static int processorCount { get { return 4; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static string graphicsDeviceName { get { return "Stand-in Graphics"; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "Direct3D 9.0c"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsShadows { get { return true; } }
        public static bool supportsVertexPrograms { get { return true; } }
        /// <summary>
        /// Every format is reported as supported, whatever is passed, unlike Unity, which answers
        /// per format and device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum ShadowProjection { CloseFit }

    public static class QualitySettings
    {
        public static ShadowProjection shadowProjection { get; set; }
    }


    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}
