namespace WelleNo.Plugin.Middleware
{
    /// <summary>
    /// 请求处理程序
    /// </summary>
    /// <param name="control"></param>
    public delegate void RequestHandler(object control);
}
