/*
 * Activation check and action, plus the key details behind them. Expiration and activation times
 * are nullable, so either may be absent.
 */
using System;

namespace WelleNo.Plugin.Protection
{
    public interface IAppProtection
    {
        bool IsActivation();
        bool Activation();
        IProtectionInfo Info { get; }
    }

    public interface IProtectionInfo
    {
        string KeyId { get; }
        string Version { get; }
        DateTime CreateTime { get; }
        Nullable<DateTime> ExpirationTime { get; }
        Nullable<DateTime> ActivationTime { get; }
    }
}
