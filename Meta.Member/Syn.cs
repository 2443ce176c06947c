/*
 * Sends one synchronization action for a user to every enabled passport in PassportConfig,
 * provided passports are enabled overall. The text each passport returns is joined in config
 * order. The result is empty when the feature is off, no passport is enabled, or none loads.
 */
using System.Collections.Generic;
using Meta.Passport;
using Meta.Diagnostics;
using Meta.Contents;
using System.Web;

namespace Meta.Member
{
    public class Syn
    {
        public static string SetSyn(string action, string userName, Dictionary<string, string> args)
        {
            string result = "";
            PassportConfig config = PassportConfig.GetConfig();
            if (config.Enable)
            {
                foreach (Meta.Contents.Passport p in config.Items)
                {
                    if (p.Enable)
                    {
                        // Passports whose GetAssembly yields null are skipped without any message.
                        IPassport pc=p.GetAssembly;
                        if (pc != null)
                        {
                            result += pc.Syn(action, userName, args);
                        }
                    }
                }
            }
            return result;
        }
    }
}
