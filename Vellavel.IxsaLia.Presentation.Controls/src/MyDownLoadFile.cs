/*
 * Chooses the save path for a browser download by joining the profile's Downloads folder and the
 * suggested name, so report.pdf becomes <profile>\Downloads\report.pdf.
 */
using System;
using System.IO;
using CefSharp;

namespace Vellavel.IxsaLia.Presentation.Controls
{
    /// <summary>
    /// 网页下载：以网页建议的文件名保存到用户的“下载”文件夹
    /// </summary>
    public class MyDownLoadFile : IDownloadHandler
    {
        public string OnDownloadStarting(IWebBrowser chromiumWebBrowser, string url, string suggestedFileName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            return Path.Combine(folder, suggestedFileName);
        }
    }
}
