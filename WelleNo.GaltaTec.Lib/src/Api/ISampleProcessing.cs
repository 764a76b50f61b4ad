using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.Api
{
    /// <summary>
    /// 样品初步加工登记服务
    /// </summary>
    public interface ISampleProcessing : IService<SampleProcessing>
    {
    }
}
