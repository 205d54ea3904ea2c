/*
 * Serializable description of a named object: an integer id, a name, a WKT string and a Global
 * flag.
 */
using System;

using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(
    Namespace = ""
    )]
    public class NVCAPIObject
    {
        [DataMember]
        public Int32 ObjectId;

        [DataMember]
        public String Name;

        [DataMember]
        public String WKT;

        [DataMember]
        public bool Global;
    }
}
