/*
 * Runs one command line through cmd.exe /c, waits for it to exit, and returns its standard output
 * followed by its error output.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Obrovik
{
    public static class CmdCore
    {
        /// <summary>
        /// 通过cmd.exe /c执行命令，等待结束，返回输出和错误信息
        /// </summary>
        public static string OBROVIK_RunShell(string strCmd)
        {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c " + strCmd);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                // Error output is drained in the background while output is read. Reading one
                // stream to the end first could block once the child fills the other pipe's
                // buffer.
                Task<string> taskError = process.StandardError.ReadToEndAsync();
                string strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // All output comes before all error text, so how the two were interleaved is lost.
                return strOutput + taskError.Result;
            }
        }
    }
}
