/*
 * Keeps one lazily created registry that maps XML element names to node types and their
 * BDXMLManager constructors, and builds node objects from XML nodes by that name. Types are
 * registered through AddObjectType, which takes the name from the type's BDObjectAttribute
 * caption; ConstructObject then searches the entries in registration order and invokes the stored
 * constructor, logging an error and returning null when nothing matches. The attribute classes
 * used to tag node types and their fields are declared here too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;

using ErrorCollector;

namespace BasicData
{
    /// <summary>
    /// Nodemanager for all XML Classes
    /// </summary>
    public class BDNodeManager
    {
        #region singleton class
        /// <summary>
        /// Singleton-Instance
        /// </summary>
        private static BDNodeManager s_NodeManager;
        /// <summary>
        /// Singleton Property
        /// </summary>
        public static BDNodeManager NodeManager
        {
            // Created on first read, so the registry starts empty until AddObjectType calls fill
            // it.
            get
            {
                if (s_NodeManager == null)
                {
                    s_NodeManager = new BDNodeManager();
                }
                return s_NodeManager;
            }
        }
        #endregion

        /// <summary>
        /// Liste der bekannten Objekte
        /// </summary>
        private List<ObjectManager> m_ObjectTypes;

        /// <summary>
        /// Internal Constructor
        /// </summary>
        private BDNodeManager()
        {
            m_ObjectTypes = new List<ObjectManager>();
        }

        /// <summary>
        /// Gibt zurück, ob der Objekttyp bereits hinzugefügt wurde.
        /// </summary>
        /// <param name="ObjectType"></param>
        /// <returns></returns>
        public bool HasObjectType(Type ObjectType)
        {
            // Compares types by identity; a type that AddObjectType skipped (no attribute,
            // duplicate caption, no suitable constructor) reports false here.
            for (int i = 0; i < m_ObjectTypes.Count; i++)
            {
                if (ObjectType == m_ObjectTypes[i].ObjectType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fügt einen neuen Objekttypen zur liste der verwaltbaren Objekte hinzu.
        /// </summary>
        /// <param name="ObjectType"></param>
        public void AddObjectType(Type ObjectType)
        {
            // Looks only at attributes declared on this exact type, since inherit is false; a type
            // without a BDObjectAttribute is silently not registered.
            BDObjectAttribute ObjectAttribute = ObjectType.GetCustomAttributes(typeof(BDObjectAttribute), false).Cast<BDObjectAttribute>().SingleOrDefault();
            if (ObjectAttribute != null)
            {
                string Caption = ObjectAttribute.Caption;
                // The first registration wins: the same type again, or a different type reusing a
                // caption, returns without notice, which keeps each caption unique so
                // ConstructObject can find at most one match.
                for (int i = 0; i < m_ObjectTypes.Count; i++)
                {
                    if (ObjectType == m_ObjectTypes[i].ObjectType)
                    {
                        return;
                    }
                    else if (Caption == m_ObjectTypes[i].ObjectXMLName)
                    {
                        return;
                    }
                }
                // GetConstructor with a type array finds only a public instance constructor taking
                // exactly one BDXMLManager; without one, the type is not registered.
                ConstructorInfo Constructor = ObjectType.GetConstructor(new Type[] { typeof(BDXMLManager) });
                if (Constructor != null)
                {
                    ObjectManager Entry = new ObjectManager();
                    Entry.ObjectType = ObjectType;
                    Entry.ObjectXMLName = Caption;
                    Entry.Constructor = Constructor;
                    m_ObjectTypes.Add(Entry);
                }
            }
        }

        /// <summary>
        /// Erstellt ein neues Objekt aus dem XMLNode heraus
        /// </summary>
        /// <param name="Node"></param>
        /// <returns></returns>
        public BDNode ConstructObject(IECCollector Log, XmlNode Node, BDXMLManager XMLManager)
        {
            BDNode Retval = null;
            for (int i = 0; i < m_ObjectTypes.Count; i++)
            {
                // XmlNode.Name is the qualified name, prefix included, and the comparison is
                // case-sensitive.
                if (Node.Name == m_ObjectTypes[i].ObjectXMLName)
                {
                    // Each call creates a new object; an exception thrown inside the constructor
                    // arrives wrapped in a TargetInvocationException.
                    Retval = (BDNode)m_ObjectTypes[i].Constructor.Invoke(new object[] { XMLManager });
                    return Retval;
                }
            }
            // An unknown name yields an error entry in Log and a null result, so callers must
            // check the return value.
            Log.AddError(new ECTextEntry(string.Format("Object with nodename {0} is unknown and can't be constructed", Node.Name)));
            return Retval;
        }

        /// <summary>
        /// One registry entry: the type, its XML caption and the constructor ConstructObject
        /// invokes.
        /// </summary>
        private class ObjectManager
        {
            public Type ObjectType;
            public string ObjectXMLName;
            public ConstructorInfo Constructor;
        }
    }

    /// <summary>
    /// Stores a caption for a field; BDText, for example, marks m_Key with "Key" and m_Text with
    /// "Text".
    /// </summary>
    public class BDAttributeAttribute : Attribute
    {
        private string m_Caption;

        public string Caption
        {
            get { return m_Caption; }
        }

        public BDAttributeAttribute(string Caption)
        {
            m_Caption = Caption;
        }
    }

    /// <summary>
    /// Stores a caption and a child node type, both fixed at construction and read-only afterwards.
    /// </summary>
    public class BDChildNodeAttribute : Attribute
    {
        private string m_Caption;
        private Type m_ChildNodeType;

        public string Caption
        {
            get { return m_Caption; }
        }
        public Type ChildNodeType
        {
            get { return m_ChildNodeType; }
        }
        public BDChildNodeAttribute(string Caption, Type ChildNodeType)
        {
            m_Caption = Caption;
            m_ChildNodeType = ChildNodeType;
        }
    }


    /// <summary>
    /// Marks a list field of child nodes together with the element type, as on BDLanguage.m_Texts
    /// with caption "Texts" and type BDText.
    /// </summary>
    public class BDChildCollectionAttribute : Attribute
    {
        private string m_Caption;
        private Type m_ChildNodeType;

        public string Caption
        {
            get { return m_Caption; }
        }
        public Type ChildNodeType
        {
            get { return m_ChildNodeType; }
        }
        public BDChildCollectionAttribute(string Caption, Type ChildNodeType)
        {
            m_Caption = Caption;
            m_ChildNodeType = ChildNodeType;
        }
    }

    /// <summary>
    /// The caption is what AddObjectType registers as the element name and ConstructObject matches
    /// against XmlNode.Name; ObjectType gives the node kind from BDObjectType.
    /// </summary>
    public class BDObjectAttribute : Attribute
    {
        private string m_Caption;
        private BDObjectType m_ObjectType;

        public string Caption
        {
            get { return m_Caption; }
        }
        public BDObjectType ObjectType
        {
            get { return m_ObjectType; }
        }

        public BDObjectAttribute(string Caption, BDObjectType ObjectType)
        {
            m_Caption = Caption;
            m_ObjectType = ObjectType;
        }
    }
}
