/*
 * Holds a named, keyed payload object together with the time it was inserted and a record
 * reference string; it has only auto-properties and no behavior.
 */
using System;

namespace VCLogWebSDK.Model
{
    public class CacheObject
    {
        public string Name
        {
            get;
            set;
        }

        public string strRecordReference
        {
            get;
            set;
        }

        public string Key
        {
            get;
            set;
        }

        public object Obj
        {
            get;
            set;
        }

        public DateTime InsertTime
        {
            get;
            set;
        }

        public CacheObject()
        {
        }
    }
}
