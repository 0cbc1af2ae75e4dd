/*
 * Holds named variables in a string-keyed table that can be serialized and copied; reading an
 * undefined name through the indexer throws instead of returning null, and Clone builds a second
 * table with the same keys pointing at the same value objects.
 */
using System;
using System.Collections.Generic;

namespace SolsaRen
{
    /// <summary>
    /// CR类型变量
    /// </summary>
    [Serializable]
    public class CRVariable :Dictionary<string,object>, ICloneable
    {
        public CRVariable()
        {
        }

        public CRVariable(int i)
        {
        }

        /// <summary>
        /// Deserializing a Dictionary subclass runs this constructor, which hands the stored
        /// entries to the base class.
        /// </summary>
        public CRVariable(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext context) : base(si, context) 
        { 
        }

        /// <summary>
        /// 深拷贝（基础类型）
        /// </summary>
        /// <returns>克隆的对象</returns>
        public object Clone()
        {
            CRVariable temp = new CRVariable(GetHashCode());

            // Each key comes from Keys, so the throwing indexer always finds it here; the values
            // themselves are not cloned.
            foreach (var item in Keys)
            {
                temp.Add(item, this[item]);
            }
            return temp;
        }

        public  new object this[string m_name]
        {
            get
            {
                if (this.ContainsKey(m_name))
                {
                    object m_result;
                    this.TryGetValue(m_name, out m_result);
                    return m_result;
                }
                else
                {
                    // An unknown name fails with an exception, so callers must check ContainsKey
                    // first when a name may be absent.
                    throw new Exception("没有定义的 " + m_name + " 属性");
                }
            }
            set
            {
                base[m_name] = value;
            }
        }
    }
}
