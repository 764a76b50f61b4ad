/*
 * Wraps FtpWebRequest for three jobs: checking that a directory can be listed, listing a
 * directory's files as full URIs, and downloading a file while reporting progress. Each call opens
 * its own request with the given credentials. DownloadFtpFile first asks GetFtpFileSize for the
 * total and then copies the stream chunk by chunk, so the progress callback receives bytes so far
 * and the total.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace WelleNo.Business
{
    public static class FTPConnectionHelper
    {
       
        /// <summary>
        /// 检查FTP有没有权限
        /// </summary>
        /// <param name="serverIP"></param>
        /// <param name="address"></param>
        /// <param name="ftpUserName"></param>
        /// <param name="ftpUserPwd"></param>
        /// <returns></returns>
        public static bool CheckFtp(string serverIP, string address, string ftpUserName, string ftpUserPwd)
        {
            try
            {
                FtpWebRequest reqFTP = null;
                // An empty address lists the server root; otherwise the address is appended after
                // a double slash.
                if (string.IsNullOrEmpty(address))
                    reqFTP = (FtpWebRequest)WebRequest.Create("ftp://" + serverIP + "//.//");
                else
                    reqFTP = (FtpWebRequest)WebRequest.Create("ftp://" + serverIP + "//" + address);
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(ftpUserName, ftpUserPwd);
                // Any failure, such as rejected credentials or an unreachable server, ends in the
                // catch and yields false.
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                response.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static IReadOnlyList<string> GetFtpFiles(string url, string username, string password)
        {
            if (string.IsNullOrEmpty(url))
            {
                // An empty URL gives an empty list without contacting the server.
                return new List<string>(0);
            }

            // A trailing slash is added so the directory URL and the file names below join into a
            // file URI.
            if (!url.EndsWith("/"))
            {
                url += "/";
            }


            //创建ftp请求目标
            FtpWebRequest ftpWebRequest = (FtpWebRequest)WebRequest.Create(url);
            ftpWebRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;　　 //设置请求的方式
            ftpWebRequest.Credentials = new NetworkCredential(username, password);　　 //添加登录凭证
            //获取文件名
            List<string> files = new List<string>();
            using (FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse())　　　 //执行web请求
            {
                using (Stream responseStream = ftpWebResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(responseStream))
                    {
                        while (!streamReader.EndOfStream)
                            files.Add(streamReader.ReadLine());　　  //将结果添加到list集合
                    }
                }
            }

            // Whole listing lines are sorted in descending text order, not bare names, so the
            // order depends on what the server's lines begin with.
            files = files.OrderByDescending(p => p).ToList();

            var tmpFiles = new List<string>();
            foreach (var item in files)
            {
                // Directory entries are skipped, so only files are returned.
                if (item.Contains("<DIR>"))
                {
                    continue;
                }
                // The name is taken to start at the fourth field. For example, D T 1234 My
                // Setup.exe splits into six parts, and parts from the fourth on are rejoined with
                // single spaces into My Setup.exe.
                string[] strNewFileInfo = item.Split(new char[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
                string strFileName = strNewFileInfo.Length > 4 ? new string(strNewFileInfo.Skip(3).Aggregate((x, y) => x + " " + y).ToArray()) : strNewFileInfo[3];

                // Given one element, Path.Combine returns it unchanged, so the result is the URL
                // followed by the file name.
                strFileName = Path.Combine(new string[] { url + strFileName });　 //获得文件绝对路径
                tmpFiles.Add(strFileName);
            }
            return tmpFiles;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="ftpUri"></param>
        /// <param name="savePath"></param>
        public static void DownloadFtpFile(string ftpUri, string savePath, string username, string password, Action<long, long> transported = null)
        {
            //创建ftp请求
            FtpWebRequest reqFTP = (FtpWebRequest)WebRequest.Create(ftpUri);
            reqFTP.Method = WebRequestMethods.Ftp.DownloadFile; //设置请求的方式
            reqFTP.Credentials = new NetworkCredential(username, password);　　 //添加登录凭证
            // The total size comes from a separate SIZE request made before the download begins.
            long fileSize = GetFtpFileSize(ftpUri, username, password);

            using (FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    string savefolder = Path.GetDirectoryName(savePath);

                    if (!Directory.Exists(savefolder)) Directory.CreateDirectory(savefolder);

                    // FileMode.Create overwrites any existing file at savePath.
                    using (FileStream writeStream = new FileStream(savePath, FileMode.Create))
                    {
                        // Example: a 20,000-byte file read in full chunks reports 8196, 16392 and
                        // then 20000, each paired with the size. Read may return fewer bytes,
                        // which produces more calls.
                        int Length = 8196;
                        long total = 0L;
                        Byte[] buffer = new Byte[Length];
                        int bytesRead = 0;
                        bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                        while (bytesRead != 0)
                        {
                            writeStream.Write(buffer, 0, bytesRead);
                            total += bytesRead;
                            transported?.Invoke(total, fileSize);
                            bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                        }
                        writeStream.Flush();
                    }
                }
            }


        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="file"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static long GetFtpFileSize(string file, string username, string password)
        {
            //创建ftp请求
            FtpWebRequest reqFTP = (FtpWebRequest)WebRequest.Create(file);
            reqFTP.UseBinary = true;
            reqFTP.Credentials = new NetworkCredential(username, password);
            reqFTP.Method = WebRequestMethods.Ftp.GetFileSize;
            long contentLength;
            using (WebResponse sizeResponse = reqFTP.GetResponse())
            {
                // The size is read from the response's ContentLength.
                contentLength = sizeResponse.ContentLength;
            }

            return contentLength;
        }



    }
}
