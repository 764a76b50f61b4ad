/*
 * Result flag defaulting to false, paired with a preset message.
 */
namespace WelleNo.Arcgis.Core.Model
{
    public class BoolModel
    {
        public bool IfSuccess { get; set; } = false;
        public string ExcuteMessage = "执行成功";
    }
}
