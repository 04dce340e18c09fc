using System;

namespace HuaYin
{
    /// <summary>
    /// 系统信息
    /// </summary>
    class VersionHelper
    {
        /// <summary>
        /// 获取系统主版本信息
        /// </summary>
        /// <returns>系统主版本号</returns>
        public static int GetSystemVersion()
        {
            // Only the major part is returned; for example, 7.10 gives 7.
            return Environment.OSVersion.Version.Major;
        }
    }
}
