/*
 * Shows, in a themed window, the image files of one folder whose names contain Key, and steps
 * forward or back through them with two button handlers. The caller builds the window with the
 * folder path, sets Key, then calls init, which builds the list of matching names and shows the
 * first one. After that the handlers share picturePaths, pictureNowIndex and path as their state.
 * The file name of each image shown becomes the window title.
 */
using DevExpress.Xpf.Core;
using WelleNo.Plugin;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IOPath = System.IO.Path;
using Directory = System.IO.Directory;

namespace WelleNo.GaltaTec.Lib.Views
{
    public partial class PicturePage : ThemedWindow
    {
        private string path;
        /// <summary>
        /// Folder-relative names of the matching files, in the order Directory.GetFiles returned
        /// them; init is the only place that assigns it.
        /// </summary>
        private string[] picturePaths;
        private int pictureNowIndex;
        public string Key { get; set; }
        public PicturePage(string path)
        {
            InitializeComponent();
            this.path = path;
        }
        /// <summary>
        /// 初始化图片信息
        /// </summary>
        /// <returns></returns>
        public bool init()
        {
            try
            {
                // A null Key makes Contains throw, and an empty match list makes picturePaths[0]
                // throw; both reach the catch below, so init shows the error, closes the window
                // and returns false.
                picturePaths = this.GetDirectoriesOrFile(path, true).ToList().Where(p => p.Contains(Key)).ToArray();
                pictureNowIndex = 0;
                // Each stored name is what remained after the folder text was cut out, so joining
                // it to path rebuilds the full file path.
                string filepath = path + picturePaths[pictureNowIndex];
                pictureBox.Source = CreateBitmapImageFromPath(filepath);
                this.Title = IOPath.GetFileName(filepath);
                return true;
            }
            catch (System.Exception)
            {
                MessageService.ShowError(IPluginProviderExtension.Get<ILocalization>(AppHost.Current.PluginProvider).GetString("ThePhotoDoesntExistString"));
                this.Close();
                return false;
            }
        }
        private BitmapImage CreateBitmapImageFromPath(string filePath)
        {
            BitmapImage tempImage = new BitmapImage();
            tempImage.BeginInit();
            tempImage.StreamSource = System.IO.File.OpenRead(filePath);
            tempImage.EndInit();
            return tempImage;
        }
        /// <summary>
        /// Lists files when isfile is true and subdirectories otherwise, and strips every
        /// occurrence of path from each result so only the part after the folder remains.
        /// </summary>
        public string[] GetDirectoriesOrFile(string path, bool isfile = false)
        {
            string[] temppath;
            if (isfile)
            {
                temppath = Directory.GetFiles(path);
            }
            else
            {
                temppath = Directory.GetDirectories(path);
            }
            for (int i = 0; i < temppath.Length; i++)
            {
                temppath[i] = temppath[i].Replace(path, "");
            }
            return temppath;
        }
        private void Button_forward(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops at the last picture instead of wrapping; in that case the same file is
                // loaded again.
                if (pictureNowIndex != picturePaths.Length - 1)
                {
                    pictureNowIndex++;
                }
                var imageSource = path + picturePaths[pictureNowIndex];
                pictureBox.Source = CreateBitmapImageFromPath(imageSource);
                this.Title = IOPath.GetFileName(imageSource);
            }
            catch (System.Exception ex)
            {
                MessageService.ShowError(ex.Message);
            }
        }
        private void Button_backward(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops at the first picture, just as Button_forward stops at the last.
                if (pictureNowIndex != 0)
                {
                    pictureNowIndex--;

                }
                var imageSource = path + picturePaths[pictureNowIndex];
                pictureBox.Source = CreateBitmapImageFromPath(imageSource);
                this.Title = IOPath.GetFileName(imageSource);
            }
            catch (System.Exception ex)
            {

                MessageService.ShowError(ex.Message);
            }
        }
    }
}
