using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WelleNo.Utility.Common
{
    /// <summary>
    /// 加密助手
    /// </summary>
    public static class SecurityHelper
    {
        /// <summary>
        /// 程序自用数据的密钥来源
        /// </summary>
        private const string KeySource = "WelleNo.Utility.SecurityHelper";

        private static readonly byte[] KeySalt = Encoding.UTF8.GetBytes("WelleNo-GeoChem-Salt");

        private static readonly Lazy<byte[]> KeyMaterial = new Lazy<byte[]>(() =>
        {
            using (var derive = new Rfc2898DeriveBytes(KeySource, KeySalt, 10000))
                return derive.GetBytes(64);
        });

        /// <summary>
        /// MD5摘要（小写十六进制）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Md5Sum(string str)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? "")).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// 加密字符串（AES-256-CBC）；向量由明文的HMAC得出并置于密文前，相同明文得到相同密文，便于比对口令
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SEncryptString(string str)
        {
            var plain = Encoding.UTF8.GetBytes(str ?? "");
            byte[] iv;
            using (var hmac = new HMACSHA256(KeyMaterial.Value.Skip(32).ToArray()))
                iv = hmac.ComputeHash(plain).Take(16).ToArray();
            using (var aes = CreateAes())
            using (var encryptor = aes.CreateEncryptor(aes.Key, iv))
            {
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(iv.Concat(cipher).ToArray());
            }
        }

        /// <summary>
        /// 解密 SEncryptString 的结果
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SDecryptString(string str)
        {
            var data = Convert.FromBase64String(str.Trim());
            using (var aes = CreateAes())
            using (var decryptor = aes.CreateDecryptor(aes.Key, data.Take(16).ToArray()))
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = KeyMaterial.Value.Take(32).ToArray();
            return aes;
        }
    }
}
