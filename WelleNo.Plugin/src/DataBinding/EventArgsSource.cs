/*
 * A two-way choice of source: an event's arguments or its sender.
 */
namespace WelleNo.Plugin.DataBinding
{
    public enum EventArgsSource
    {
        FromArgs,FromSender
    }
}
