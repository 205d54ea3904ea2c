/*
 * Empty data contract: it serializes with no members and no namespace.
 */
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIWaterPOI
    {
    }
}
