/*
 * Reads and edits IIS application pools through a ServerManager that the caller passes in. It
 * lists names, tests for a name, adds, removes, and sets the runtime version, pipeline mode and
 * 32-bit mode. Nothing here commits, so changes stay in that shared manager until its owner calls
 * CommitChanges. Creating a name that already exists, or editing a name that is missing, gives
 * message text; "" means the change was made.
 */
using System;
using System.Text;
using Microsoft.Web.Administration;

namespace Obrovik
{
    public class ApplicationPoolCore
    {
        /// <summary>
        /// Owned by the caller, who commits and disposes it; this class only reads and edits
        /// through it.
        /// </summary>
        private ServerManager iisManager = null;

        public ApplicationPoolCore(ServerManager iisManager)
        {
            this.iisManager = iisManager;
        }

        /// <summary>
        /// 获取程序池列表，以|分隔
        /// </summary>
        public string POOL_ListAppPools()
        {
            StringBuilder objReturn = new StringBuilder();
            foreach (ApplicationPool pool in iisManager.ApplicationPools)
            {
                // The separator goes before each name but the first: pools A and B give "A|B", and
                // no pools give "".
                if (objReturn.Length > 0)
                    objReturn.Append("|");
                objReturn.Append(pool.Name);
            }
            return objReturn.ToString();
        }

        /// <summary>
        /// 程序池是否存在
        /// </summary>
        public bool POOL_CheckAppPoolExists(string strPoolName)
        {
            // The name indexer gives null for an unknown pool, which is what this test relies on.
            return iisManager.ApplicationPools[strPoolName] != null;
        }

        /// <summary>
        /// 创建程序池；已存在的程序池保持不变并返回提示。版本为null时使用服务器默认值
        /// </summary>
        public string POOL_Create(string strPoolName, string strRuntimeVersion, bool bAutoStart)
        {
            if (POOL_CheckAppPoolExists(strPoolName))
            {
                return "程序池已存在";
            }
            ApplicationPool pool = iisManager.ApplicationPools.Add(strPoolName);
            // Only a non-null version is written; null leaves the attribute out of the new pool's
            // entry.
            if (strRuntimeVersion != null)
            {
                pool.ManagedRuntimeVersion = strRuntimeVersion;
            }
            pool.AutoStart = bAutoStart;
            return "";
        }

        /// <summary>
        /// 删除程序池
        /// </summary>
        public string POOL_Delete(string strPoolName)
        {
            ApplicationPool pool = iisManager.ApplicationPools[strPoolName];
            if (pool == null)
            {
                return "程序池不存在";
            }
            iisManager.ApplicationPools.Remove(pool);
            return "";
        }

        /// <summary>
        /// 设置程序池是否运行32位程序
        /// </summary>
        public string POOL_Enable32bit(string strPoolName, bool bEnable)
        {
            ApplicationPool pool = iisManager.ApplicationPools[strPoolName];
            if (pool == null)
            {
                return "程序池不存在";
            }
            pool.Enable32BitAppOnWin64 = bEnable;
            return "";
        }

        /// <summary>
        /// 设置程序池的.NET版本、托管管道模式(经典或集成)和32位模式
        /// </summary>
        public string POOL_Set(string strPoolName, string strAspxVer, bool bEnableClassicMode, bool bEnable32bit)
        {
            ApplicationPool pool = iisManager.ApplicationPools[strPoolName];
            if (pool == null)
            {
                return "程序池不存在";
            }
            pool.ManagedRuntimeVersion = strAspxVer;
            // true selects Classic and false selects Integrated; all three settings are written on
            // every call, even when a value is unchanged.
            pool.ManagedPipelineMode = bEnableClassicMode ? ManagedPipelineMode.Classic : ManagedPipelineMode.Integrated;
            pool.Enable32BitAppOnWin64 = bEnable32bit;
            return "";
        }
    }
}
