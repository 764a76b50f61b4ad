/*
 * Licenses the application to the current machine. A key file, AppProtection.key in the
 * application base directory, holds Base64 RSA-encrypted XML; ReadFromKeyFile decrypts it and
 * checks it against a machine code built from the baseboard serial number and processor ID. The
 * license state lives in Info.Version as one of the strings "未激活", "已过期", "试用版" or "已激活", and
 * Activation and IsActivation decide only from it. For an unactivated or expired state, Activation
 * shows the machine code and, if key input is allowed, takes a key in a dialog, writes it to the
 * key file and reads it again.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using DevExpress.Xpf.Core;
using WelleNo.Plugin.Models;
using WelleNo.Plugin.Protection;

namespace WelleNo.Plugin.Protection
{
    /// <summary>
    /// 基于应用所在位置本地密钥文件的授权
    /// </summary>
    sealed class AppLocalFileProtection : IAppProtection
    {
        /// <summary>
        /// Full path of the key file, fixed at construction; both ReadFromKeyFile and the
        /// activation dialog use it.
        /// </summary>
        private readonly string keyFile;
        /// <summary>
        /// From AppProtectionOptions.KeyInputMode; when false, Activation only shows the machine
        /// code and returns false for an unactivated or expired state.
        /// </summary>
        private readonly bool allowKeyInput;

        public AppLocalFileProtection(AppProtectionOptions appProtection)
        {
            this.allowKeyInput = appProtection.KeyInputMode;
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException(folder + "密钥文件夹不存在");
            keyFile = Path.Combine(folder, "AppProtection.key");
            // Without a key file the state comes from the options: a configured ExpirationTime
            // makes a trial ending then, otherwise the state is unactivated. A key file that
            // cannot be read also yields unactivated, through ReadFromKeyFile.
            this.Info = File.Exists(keyFile) ? this.ReadFromKeyFile() :
                new LocalFileProtection
                {
                    CreateTime = DateTime.Now,
                    ExpirationTime = appProtection.ExpirationTime,
                    Version = appProtection.ExpirationTime.HasValue ? "试用版" : "未激活"
                };
        }

        /// <summary>
        /// Replaced only by re-reading the key file after the dialog; Activation and IsActivation
        /// read Version from it.
        /// </summary>
        public IProtectionInfo Info { get; private set; }

        /// <summary>
        /// 激活
        /// </summary>
        /// <returns>成功返回true,否则返回false</returns>
        public bool Activation()
        {
            if (this.Info.Version == "未激活" || this.Info.Version == "已过期")
            {
                var message = "已复制到粘贴板";
                try
                {
                    // Clipboard access can throw; the fallback clears the clipboard and retries
                    // with SetDataObject, and only if that also fails is the "copied" note dropped
                    // from the message.
                    Clipboard.SetText(Info.KeyId);
                }
                catch (Exception)
                {
                    try
                    {
                        Clipboard.Clear();
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        Clipboard.SetDataObject(this.Info.KeyId);
                    }
                    catch (Exception)
                    {
                        message = "";
                    }
                }
                MessageService.ShowMessage("本机码" + this.Info.KeyId + message + "，请联系管理员激活并将密钥文件拷贝到软件运行目录下");
                if (allowKeyInput)
                {
                    var themedWindow = new ThemedWindow
                    {
                        Title = "激活",
                        Width = 320,
                        Height = 240,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                        ResizeMode = System.Windows.ResizeMode.NoResize,
                    };
                    var stackPanel = new System.Windows.Controls.StackPanel();
                    themedWindow.Content = stackPanel;
                    // The prompt text doubles as a placeholder, and the click handler treats it
                    // the same as an empty box.
                    var textBox = new System.Windows.Controls.TextBox() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, TextWrapping = System.Windows.TextWrapping.Wrap, Height = 150, Text = "请在此输入激活码", Margin = new System.Windows.Thickness(12, 12, 12, 6) };
                    stackPanel.Children.Add(textBox);

                    var button = new System.Windows.Controls.Button() { Margin = new System.Windows.Thickness(12, 6, 12, 12), Padding = new System.Windows.Thickness(24, 3, 24, 3), HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Content = "确定" };
                    stackPanel.Children.Add(button);
                    button.Click += (s, e) =>
                    {
                        if (string.IsNullOrWhiteSpace(textBox.Text) || textBox.Text == "请在此输入激活码")
                        {
                            MessageService.ShowMessage("请输入激活码");
                        }
                        else
                        {
                            // The text is written as typed, overwriting any existing key file,
                            // before the dialog closes with DialogResult true; closing the window
                            // any other way makes ShowDialog false and Activation return false.
                            File.WriteAllText(keyFile, textBox.Text);
                            themedWindow.DialogResult = true;
                            themedWindow.Close();
                        }
                    };

                    if (themedWindow.ShowDialog().GetValueOrDefault())
                    {
                        // Re-reading the file decides the outcome; a key that fails to decrypt,
                        // belongs to another machine or has expired leaves the state unactivated
                        // or expired.
                        this.Info = this.ReadFromKeyFile();
                        if (this.Info.Version == "未激活" || this.Info.Version == "已过期")
                        {
                            if (MessageService.ShowQueryMessage("激活失败，是否继续输入激活码") == System.Windows.MessageBoxResult.Yes)
                            {
                                // Each retry recurses into Activation, repeating the clipboard
                                // copy, the message and the dialog.
                                return Activation();
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            else if (this.Info.Version == "试用版")
            {
                // A trial is valid only while its expiration time lies in the future; a trial
                // without one falls through to the final check and returns false.
                if (this.Info.ExpirationTime.HasValue)
                {
                    return this.Info.ExpirationTime.Value > DateTime.Now;
                }
            }
            // Every remaining state is decided here, and only "已激活" passes.
            return this.Info.Version == "已激活";
        }

        /// <summary>
        /// 是否已被激活
        /// </summary>
        /// <returns>已激活返回true,否则返回false</returns>
        public bool IsActivation()
        {
            // Unlike Activation, a running trial counts as not activated here.
            return this.Info.Version == "已激活";
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="EncryptString"></param>
        /// <returns></returns>
        static byte[] Decrypt(string key, string EncryptString)
        {
            // key is an RSA key in the XML form FromXmlString reads; EncryptString is Base64
            // ciphertext.
            using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider())
            {
                rsaProvider.FromXmlString(key);
                byte[] data = Convert.FromBase64String(EncryptString);
                //获取解密块大小
                int keySize = rsaProvider.KeySize / 8;
                //数据块小于解密块则直接解密 
                if (data.Length <= keySize)
                {
                    // Ciphertext no longer than the key size in bytes is one RSA block and is
                    // decrypted directly; false selects PKCS#1 v1.5 padding rather than OAEP.
                    return rsaProvider.Decrypt(data, false);
                }
                //数据量大于解密块则分块解密 
                using (MemoryStream s = new MemoryStream(data))
                using (MemoryStream outStream = new MemoryStream())
                {
                    // Longer ciphertext is cut into key-size blocks that are decrypted one by one
                    // and concatenated; with a 2048-bit key keySize is 256, so 512 bytes of
                    // ciphertext become two 256-byte blocks.
                    byte[] block = new byte[keySize];
                    int bytesRead = s.Read(block, 0, keySize);
                    rsaProvider.ExportParameters(false);
                    while (bytesRead > 0)
                    {
                        byte[] inBlock = new byte[bytesRead];
                        Array.Copy(block, 0, inBlock, 0, bytesRead);
                        byte[] outBlock = rsaProvider.Decrypt(inBlock, false);
                        outStream.Write(outBlock, 0, outBlock.Length);
                        bytesRead = s.Read(block, 0, keySize);
                    }
                    return outStream.ToArray();
                }
            }
        }

        /// <summary>
        /// 从密钥文件读取授权信息
        /// </summary>
        /// <returns></returns>
        private LocalFileProtection ReadFromKeyFile()
        {
            // The new object already carries this machine's code in KeyId and the state "未激活", so
            // any exception below leaves it unactivated.
            LocalFileProtection info = new LocalFileProtection();
            try
            {
                var privateKey = "<RSAKeyValue>YOUR_RSA_PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>";
                var content = File.ReadAllText(keyFile);
                var data = Decrypt(privateKey, content);

                XElement xElement = XElement.Parse(Encoding.UTF8.GetString(data));
                // The file's KeyId must begin with this machine's code: for machine code "S1P1", a
                // file KeyId "S1P1" passes and "S2P1" gives unactivated. An empty KeyId in the
                // file skips the machine check.
                if (!string.IsNullOrWhiteSpace(xElement.Element("KeyId").Value) && !xElement.Element("KeyId").Value.StartsWith(info.KeyId))
                {
                    info.CreateTime = DateTime.Now;
                    info.Version = "未激活";
                    return info;
                }
                // The Version element is taken as the state string exactly as written.
                info.Version = xElement.Element("Version").Value;

                if (!string.IsNullOrWhiteSpace(xElement.Element("ExpirationTime")?.Value))
                {
                    // ExpirationTime is optional; a past date overrides the stored Version with
                    // "已过期".
                    var expirationTime = info.ExpirationTime = DateTime.Parse(xElement.Element("ExpirationTime").Value);
                    if (expirationTime < DateTime.Now)
                    {
                        info.Version = "已过期";
                    }
                }

                // CreateTime and ActivationTime must be present and parsable; otherwise the catch
                // below resets the state to unactivated, even though Version was already read.
                info.CreateTime = DateTime.Parse(xElement.Element("CreateTime").Value);
                info.ActivationTime = DateTime.Parse(xElement.Element("ActivationTime").Value);
            }
            catch (Exception)
            {
                info.CreateTime = DateTime.Now;
                info.Version = "未激活";
            }

            return info;
        }

        /// <summary>
        /// Holds the license state; its constructor queries WMI, so every new instance carries the
        /// machine code.
        /// </summary>
        [Serializable]
        class LocalFileProtection : IProtectionInfo
        {
            public LocalFileProtection()
            {
                // Only the first Win32_Processor instance is used, and its ProcessorId becomes the
                // tail of KeyId.
                ManagementClass managementClass = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = managementClass.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    this.KeyId = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }
                moc.Dispose();
                managementClass.Dispose();

                managementClass = new ManagementClass("Win32_BaseBoard");
                moc = managementClass.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // The first baseboard's serial number is prepended, so KeyId is the serial
                    // followed by the processor ID, e.g. "S1" and "P1" give "S1P1".
                    this.KeyId = mo.Properties["SerialNumber"].Value.ToString() + this.KeyId;
                    break;
                }
                moc.Dispose();
                managementClass.Dispose();
                this.Version = "未激活";
            }

            public string KeyId { get; set; }
            public string Version { get; set; }
            public DateTime CreateTime { get; set; }
            public DateTime? ExpirationTime { get; set; }
            public DateTime? ActivationTime { get; set; }
        }
    }
}
