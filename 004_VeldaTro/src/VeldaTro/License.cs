/*
 * Holds one named license entry as a mutable record: a name, a LicType, a LicDataType and two
 * untyped object values, each exposed through a property that reads or writes its private field
 * directly, with no validation.
 */
using System;

namespace VeldaTro
{
    namespace License
    {
        namespace SDK
        {
            public class License
            {
                /// <summary>
                /// There is no constructor, so a new instance has null name, value and requestValue
                /// until they are set.
                /// </summary>
                string name;

                LicType type;

                LicDataType dataType;

                /// <summary>
                /// Typed as object, so value types are boxed, and nothing here checks that the
                /// stored value matches DataType.
                /// </summary>
                object value;

                object requestValue;

                public string Name
                {
                    get
                    {
                        return name;
                    }
                    set
                    {
                        name = value;
                    }
                }

                public LicType Type
                {
                    get
                    {
                        return type;
                    }
                    set
                    {
                        type = value;
                    }
                }

                public LicDataType DataType
                {
                    get
                    {
                        return dataType;
                    }
                    set
                    {
                        dataType = value;
                    }
                }

                public object Value
                {
                    get
                    {
                        return this.value;
                    }
                    set
                    {
                        // The this qualifier is required because the setter's implicit parameter
                        // is also called value; without it the parameter would be assigned to
                        // itself and the field would stay unchanged.
                        this.value = value;
                    }
                }

                public object RequestValue
                {
                    get
                    {
                        return requestValue;
                    }
                    set
                    {
                        requestValue = value;
                    }
                }
            }
        }
    }
}
