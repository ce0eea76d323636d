/*
 * Thin static wrappers over System.IO checks for whether a directory or a file exists, and over
 * directory creation.
 */
using System;
using System.IO;

namespace Obrovik
{
    public static class ObrovikFile
    {
        public static bool IsDirExists(string strDir)
        {
            return Directory.Exists(strDir);
        }

        public static bool IsFileExists(string strFile)
        {
            return File.Exists(strFile);
        }

        /// <summary>
        /// 创建目录，包括所有不存在的上级目录
        /// </summary>
        public static void CreateDirTree(string strDir)
        {
            // An existing directory is not an error, so repeated calls do nothing more.
            Directory.CreateDirectory(strDir);
        }
    }
}
