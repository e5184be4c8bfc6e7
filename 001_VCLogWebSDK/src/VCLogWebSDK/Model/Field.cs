/*
 * Holds one key with a FieldType tag and an untyped object Value; nothing here checks that they
 * match.
 */
using System;



namespace VCLogWebSDK.Model
{
    public class Field
    {
        public string Key
        {
            get;
            set;
        }

        public FieldType Type
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }
    }
}
