/*
 * Carries one script's code and its variable tables between flow steps as a serializable message.
 * Only Code has a public setter, so every other field is fixed by the constructor that built the
 * message. The three constructors differ only in which fields they fill; any field a constructor
 * skips stays null or false. The shared-space constructor sets just GUID and ClassID.
 */
using System;


namespace SolsaRen
{
    [Serializable]
    public class MessageQueueObject
    {
        /// <summary>
        /// 个性化CR的ID号
        /// </summary>
        private string m_ClassID;
        public string ClassID { get { return m_ClassID; } private set { m_ClassID = value; } }

        private string m_FileName;
        public string FileName { get { return m_FileName; } private set { m_FileName = value; } }

        private string m_Code;
        public string Code { get { return m_Code; } set { m_Code = value; } }

        /// <summary>
        /// 映射CR之间需要传递的变量表
        /// </summary>
        private CRVariable m_Variables;
        public CRVariable Variables { get { return m_Variables; } private set { m_Variables = value; } }

        /// <summary>
        /// CR产生的变量，
        /// 供其他映射句子使用
        /// </summary>
        private CRVariable m_OutVariables;
        public CRVariable OutVariables { get { return m_OutVariables; } private set { m_OutVariables = value; } }

        /// <summary>
        /// 是否来自CR发出的数据
        /// </summary>
        private bool m_IsFromCR;
        public bool IsFromCR { get { return m_IsFromCR; } private set { m_IsFromCR = value; } }
        
        /// <summary>
        /// 是否是内部消息
        /// </summary>
        private bool m_IsInnerCR;
        public bool IsInnerCR { get { return m_IsInnerCR; } private set { m_IsInnerCR = value; } }

        private string m_GUID;
        public string GUID { get { return m_GUID; } private set { m_GUID = value; } }
        /// <summary>
        /// 传递Mapper.sharedCR的构造函数
        /// </summary>
        public MessageQueueObject(string m_ClassID, string m_Name, string m_Code, CRVariable m_Variables, bool m_IsFromCR, bool m_IsInnerCR, string m_guid)
        {
            // This constructor leaves OutVariables null; only the second constructor sets it.
            this.m_ClassID = m_ClassID;
            // The m_Name argument is stored as FileName.
            this.m_FileName = m_Name;
            this.m_Code = m_Code;
            // The caller's CRVariable is stored by reference, not cloned.
            this.m_Variables = m_Variables;
            this.m_IsFromCR = m_IsFromCR;
            this.m_IsInnerCR = m_IsInnerCR;
            this.m_GUID = m_guid;
        }
        /// <summary>
        /// 传递IFlowCR.Trans()之后过还数据的构造函数
        /// </summary>
        public MessageQueueObject(string m_ClassID, string m_Name, string m_Code, CRVariable m_Variables, CRVariable m_OutVariables, bool m_IsFromCR, bool m_IsInnerCR, string m_guid)
        {
            this.m_ClassID = m_ClassID;
            this.m_FileName = m_Name;
            this.m_Code = m_Code;
            this.m_Variables = m_Variables;
            this.m_OutVariables = m_OutVariables;
            this.m_IsFromCR = m_IsFromCR;
            this.m_IsInnerCR = m_IsInnerCR;
            this.m_GUID = m_guid;
        }
        /// <summary>
        /// 在传递共享空间时使用的MessageQueueObject构造函数
        /// </summary>
        public MessageQueueObject(string guid = null, string classID = null)
        {
            // Both parameters are optional, so a parameterless call yields a message whose fields
            // are all null or false.
            this.m_GUID = guid;
            this.m_ClassID = classID;
        }
    }
}
