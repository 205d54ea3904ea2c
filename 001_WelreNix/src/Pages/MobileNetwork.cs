/*
 * Holds a fixed list of three mobile networks, each with a name, a call prefix and a network
 * operator code. It also looks up the entry that matches the device's current carrier.
 */
using System.Collections.Generic;
using System.Linq;
using WelreNix.DependencyServices;
using Xamarin.Forms;

namespace WelreNix.Pages
{
    public class MobileNetwork
    {
        public static readonly List<MobileNetwork> HuMobileNetworks = new List<MobileNetwork>
        {
            new MobileNetwork("Telenor", "+3620", "21601"),
            new MobileNetwork("Telekom", "+3630", "21630"),
            new MobileNetwork("Vodafone", "+3670", "21670")
        };

        public string Name { get; private set; }
        public string CallPrefix { get; private set; }
        public string NetworkOperator { get; private set; }

        public MobileNetwork(string name, string callPrefix, string networkOperator)
        {
            Name = name;
            CallPrefix = callPrefix;
            NetworkOperator = networkOperator;
        }

        public static MobileNetwork GetCurrentHuMobileNetwork()
        {
            var carrier = DependencyService.Get<IMobileNetworkInfo>().Carrier();
            // Uses an exact string match on NetworkOperator; an empty or unlisted carrier gives
            // null.
            return HuMobileNetworks.FirstOrDefault(n => n.NetworkOperator == carrier);
        }
    }
}
