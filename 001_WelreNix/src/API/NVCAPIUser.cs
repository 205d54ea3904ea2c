/*
 * Serializable user record with id, login name, full name and type code; ToString returns only
 * UserName, or an empty string when it is null.
 */
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIUser
    {
        [DataMember]
        public int UserId;

        [DataMember]
        public string UserName;

        [DataMember]
        public string FullName;

        [DataMember]
        public int UserType;

        public override string ToString()
        {
            return string.Format("{0}", UserName);
        }
    }
}
