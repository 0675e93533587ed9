/*
 * Converts between DTO objects and byte-keyed dictionaries, using each DataMemberAttribute Name
 * parsed as a byte as the key. Get creates a fresh T and fills it through SetObjectFromDictionary,
 * which walks the annotated properties, looks up each key, coerces the stored value to the
 * property type and assigns it. ToDictionary goes the other way without any conversion. Coercion
 * is built for sequences that arrive as object[] or ArrayList and for scalars that arrive as
 * float. The mapper holds no fields, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Obravel.Extentions;
using Obravel.Protocol.Mapper;
using Obravel.Log;

namespace Obravel.Protocol.Base.Mapper
{
    public class BaseObjectMapper : IObjectMapper
    {
        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor on T. The new
        /// instance is filled in place, so every property whose key is absent keeps its constructor
        /// default.
        /// </summary>
        T IObjectMapper.Get<T>(Dictionary<byte, object> data)
        {
            T result = Activator.CreateInstance<T>();
            this.SetObjectFromDictionary<T>(data, result);

            return result;
        }

        /// <summary>
        /// Keys are read per property, so dictionary entries with no matching property are ignored.
        /// A missing key is an error only when the attribute's IsRequired is set; otherwise the
        /// property keeps whatever value t already had.
        /// </summary>
        public void SetObjectFromDictionary<T>(Dictionary<byte,object> data,T t)
        {
            foreach (var property in TypeExt.GetCachedProperties<DataMemberAttribute>(t.GetType()))
            {
                DataMemberAttribute dataMember = (DataMemberAttribute)property.Attribute;

                // Name must be a decimal string from 0 to 255. A non-numeric or larger name throws
                // here, outside the try below, so that failure is not wrapped with the property
                // details.
                Byte code = Byte.Parse(dataMember.Name);
                if (property.PropertyInfo == null)
                {
                    // The message carries only the code because there is no property to name.
                    throw new Exception(String.Format("Error: property [code = {0}]", code));
                }

                object value;
                // TryGetValue treats a key that is present with a null value as found, so that
                // null is still assigned.
                if (data.TryGetValue(code, out value))
                {
                    try
                    { 
                        // Both object[] and ArrayList count as sequences. The as chain yields null
                        // for any other value, including null, which sends it to the scalar
                        // branch.
                        Object[] valueArray = value as Object[] ?? ((value as ArrayList)?.ToArray());
                        if (valueArray != null)
                        {
                            Type propType = property.PropertyInfo.PropertyType;
                   
                            // Dictionary lists take each element by direct cast, so an element
                            // that is not exactly that dictionary type throws
                            // InvalidCastException, which the catch below reports.
                            if (propType == typeof(List<Dictionary<byte, Object>>))
                            {
                                var newList = new List<Dictionary<byte, Object>>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add((Dictionary<byte, Object>)item);
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<Dictionary<long, Object>>))
                            {
                                var newList = new List<Dictionary<long, Object>>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add((Dictionary<long, Object>)item);
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<Object>))
                            {
                                // Copies the elements as they are, with no conversion.
                                var newList = new List<object>(valueArray);
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<Int64>))
                            {
                                // Numeric lists go through ToString and Parse, so an element works
                                // whatever its boxed type, as long as its text parses. A boxed
                                // float 3 gives "3" and then 3, but 3.5f gives "3.5", which
                                // Int32.Parse rejects.
                                var newList = new List<Int64>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(Int64.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<Int32>))
                            {
                                var newList = new List<Int32>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(Int32.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<Int16>))
                            {
                                var newList = new List<Int16>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(Int16.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<Byte>))
                            {
                                var newList = new List<Byte>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(Byte.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<float>))
                            {
                                // Both ToString and float.Parse use the current culture here, so
                                // the text round trip follows that culture's decimal format.
                                var newList = new List<float>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(float.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<UInt32>))
                            {
                                var newList = new List<UInt32>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(UInt32.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<UInt16>))
                            {
                                var newList = new List<UInt16>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(UInt16.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(List<UInt64>))
                            {
                                var newList = new List<UInt64>(valueArray.Length);
                                foreach (var item in valueArray)
                                {
                                    newList.Add(UInt64.Parse(item.ToString()));
                                }
                                property.PropertyInfo.SetValue(t, newList);
                            }
                            else if (propType == typeof(Int16[]))
                            {
                                // Unlike the lists above, numeric arrays unbox every element as
                                // float first, so each element must be a boxed float; a boxed int
                                // or double fails the unbox. The cast to the target type then
                                // truncates toward zero, so 2.7f becomes 2 and -2.7f becomes -2.
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (Int16)(float)x));
                            }
                            else if (propType == typeof(Int32[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (Int32)(float)x));
                            }
                            else if (propType == typeof(Int64[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (Int64)(float)x));
                            }
                            else if (propType == typeof(Byte[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (Byte)(float)x));
                            }
                            else if (propType == typeof(float[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (float)x));
                            }
                            else if (propType == typeof(Double[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (Double)(float)x));
                            }
                            else if (propType == typeof(SByte[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (SByte)(float)x));
                            }
                            else if (propType == typeof(UInt16[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (UInt16)(float)x));
                            }
                            else if (propType == typeof(UInt32[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (UInt32)(float)x));
                            }
                            else if (propType == typeof(UInt64[]))
                            {
                                property.PropertyInfo.SetValue(t, Array.ConvertAll(valueArray, x => (UInt64)(float)x));
                            }
                            else
                            {
                                // Any other property type receives the raw object[]; for ArrayList
                                // input that is the copy made above. SetValue throws unless the
                                // property can accept an object[].
                                property.PropertyInfo.SetValue(t, valueArray);
                            }
                        }
                        else
                        {
                            // Scalars that arrive as float are cast to the target type, which
                            // truncates, so 2.7f into an int property gives 2.
                            if (value is float)
                            {
                                Type propType = property.PropertyInfo.PropertyType;
                                // Nullable targets go through Convert.ChangeType on the underlying
                                // type, which rounds rather than truncates. So 2.7f into an int?
                                // property gives 3, while the int branch below gives 2.
                                if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(Nullable<>))
                                {
                                    Type nullableBase = Nullable.GetUnderlyingType(propType);
                                    value = Convert.ChangeType(value, nullableBase);
                                }
                                else if (propType == typeof(byte))
                                {
                                    value = (byte)(float)value;
                                }
                                else if (propType == typeof(Int16))
                                {
                                    value = (Int16)(float)value;
                                }
                                else if (propType == typeof(Int32))
                                {
                                    value = (Int32)(float)value;
                                }
                                else if (propType == typeof(Int64))
                                {
                                    value = (Int64)(float)value;
                                }
                                else if (propType == typeof(float))
                                {
                                    value = (float)value;
                                }
                                else if (propType == typeof(double))
                                {
                                    value = (double)(float)value;
                                }
                                else if (propType == typeof(SByte))
                                {
                                    value = (sbyte)(float)value;
                                }
                                else if (propType == typeof(UInt16))
                                {
                                    value = (UInt16)(float)value;
                                }
                                else if (propType == typeof(UInt32))
                                {
                                    value = (UInt32)(float)value;
                                }
                                else if (propType == typeof(UInt64))
                                {
                                    value = (UInt64)(float)value;
                                }
                                else
                                {
                                    // Remaining targets, such as decimal, bool or string, use
                                    // Convert.ChangeType, which throws for types that a float
                                    // cannot convert to.
                                    value = Convert.ChangeType(value, propType);
                                }

                            }
                            else if (value != null && value.GetType() != property.PropertyInfo.PropertyType)
                            {
                                // A non-float value whose runtime type differs from the property
                                // type is converted to that type, or to its underlying type when
                                // the property is nullable. A boxed int 5 into a long property
                                // becomes 5L, and into an int? property stays an int. Null values
                                // skip this step and are assigned as they are.
                                value = Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyInfo.PropertyType) ?? property.PropertyInfo.PropertyType);
                            }

                            property.PropertyInfo.SetValue(t, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Each failure inside the try is rethrown with the key code, the property
                        // type name and the type value has at that point, keeping the original as
                        // the inner exception.
                        throw new Exception(String.Format("Error: property [code = {0}, type = {1}], value [type = {2}]", code, property.PropertyInfo.PropertyType.Name, value == null ? "null" : value.GetType().Name), ex);
                    }
                }
                else if (dataMember.IsRequired)
                {
                    throw new Exception(String.Format("Not optional value not found! Code = {0} Property = {1}, Type = {2}", dataMember.Name, property.PropertyInfo.Name, typeof(T).Name));
                }
            }
        }

        void IObjectMapper.SetObjectFromDictionary<T>(Dictionary<byte, object> dictionary, T dto)
        {
            // The explicit interface member forwards to the public overload, so interface callers
            // and direct callers share one implementation.
            SetObjectFromDictionary<T>(dictionary, dto);
        }

        Dictionary<byte, object> IObjectMapper.ToDictionary<T>(T data)
        {
            // A null object maps to an empty dictionary rather than throwing.
            if (data == null)
            {
                return new Dictionary<byte, object>();
            }
            
            var properties = TypeExt.GetCachedProperties<DataMemberAttribute>(data.GetType());
            // Capacity is set to the property count because each property adds exactly one entry.
            Dictionary<byte, object> result = new Dictionary<byte, object>(properties.Count);
            foreach (var property in properties)
            {
                // Values are stored exactly as the properties return them, with no conversion. Two
                // properties whose names parse to the same code make Add throw ArgumentException.
                result.Add(Byte.Parse(((DataMemberAttribute)property.Attribute).Name), property.PropertyInfo.GetValue(data));
            }
            return result;
        }
    }
}
