/*
 * Maps between XML files and trees of BDNode objects by reflection over their non-public fields.
 * Load parses the file, builds the root object through the shared BDNodeManager, then walks child
 * elements and attributes recursively, matching names against the captions on BDChildNode,
 * BDChildCollection and BDAttribute field attributes. Save runs the reverse: it requires a root
 * object of type Root, writes each object as an element named by its BDObject caption, adds
 * attributes and child elements from the same field attributes, and writes the file only after the
 * whole tree is built. Errors in either direction are logged to the given collector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Collections;
using ErrorCollector;

namespace BasicData
{
    public class BDXMLManager
    {
        /// <summary>
        /// Rebuilt by each Load and Save, so one instance works on one file at a time.
        /// </summary>
        private XmlDocument m_Document;
        private IECCollector m_Log;
        private BDNodeManager m_NodeManager;

        public BDXMLManager()
        {
            m_NodeManager = BDNodeManager.NodeManager;
        }

        /// <summary>
        /// Success is true only when parsing succeeds and a root object is built; any exception,
        /// including ones from the recursive loading, ends here as a logged error and a null
        /// result.
        /// </summary>
        public BDNode Load(IECCollector Log, string FileName, ref bool Success)
        {
            m_Log = Log;
            Success = false;

            try
            {
                m_Document = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                m_Document.XmlResolver = null;
                m_Document.Load(FileName);
                Success = true;
                return Load(ref Success);
            }
            catch (Exception Ex)
            {
                m_Log.AddError(new ECTextEntry("Unexpected exception: " + Ex.ToString()));
                Success = false;
                return null;
            }
        }

        private BDNode Load(ref bool Success)
        {
            // Takes the second top-level node when there is more than one, which fits a file that
            // begins with an XML declaration before its root element; otherwise the first.
            XmlNode current = m_Document.ChildNodes[0];

            if (m_Document.ChildNodes.Count > 1)
                current = m_Document.ChildNodes[1];

            BDNode Object = m_NodeManager.ConstructObject(m_Log, current, this);
            if (Object != null)
            {
                LoadChildObjects(current, Object);
                LoadAttributes(current, Object);

                return Object;
            }
            Success = false;
            return null;
        }

        /// <summary>
        /// For each XML child of Node, checks every non-public instance field of Object: a
        /// BDChildNode field whose caption equals the element name receives one new object, and a
        /// BDChildCollection field with that caption receives one object per child of the element,
        /// skipping any not assignable to its ChildNodeType. Each created object is then filled by
        /// the same two steps.
        /// </summary>
        private void LoadChildObjects(XmlNode Node, BDNode Object)
        {
            for (int i = 0; i < Node.ChildNodes.Count; i++)
            {
                XmlNode current = Node.ChildNodes[i];

                FieldInfo[] fieldInfos = Object.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                for (int j = 0; j < fieldInfos.Length; j++)
                {
                    var childNodeAttribute = fieldInfos[j].GetCustomAttributes(typeof(BDChildNodeAttribute), false).Cast<BDChildNodeAttribute>().SingleOrDefault();
                    if (childNodeAttribute != null && current.Name == childNodeAttribute.Caption)
                    {
                        BDNode childObject = m_NodeManager.ConstructObject(m_Log, current, this);
                        FieldInfo fieldInfo = fieldInfos[j];
                        // A second element with the same name replaces the object set here.
                        fieldInfo.SetValue(Object, childObject);

                        LoadChildObjects(current, childObject);
                        LoadAttributes(current, childObject);
                    }

                    var childCollectionAttribute = fieldInfos[j].GetCustomAttributes(typeof(BDChildCollectionAttribute), false).Cast<BDChildCollectionAttribute>().SingleOrDefault();
                    if (childCollectionAttribute != null && current.Name == childCollectionAttribute.Caption)
                    {
                        for (int k = 0; k < current.ChildNodes.Count; k++)
                        {
                            // Each item must yield an object; a null from ConstructObject makes
                            // the type check below throw, which fails the whole Load.
                            BDNode childObject = m_NodeManager.ConstructObject(m_Log, current.ChildNodes[k], this);
                            FieldInfo fieldInfo = fieldInfos[j];

                            if (childCollectionAttribute.ChildNodeType.IsAssignableFrom(childObject.GetType()))
                            {
                                // The field must already hold a list, as BDTextConfiguration's
                                // constructors provide; items are appended after any already in
                                // it.
                                IList list = (IList)fieldInfo.GetValue(Object);
                                list.Add(childObject);

                                LoadChildObjects(current.ChildNodes[k], childObject);
                                LoadAttributes(current.ChildNodes[k], childObject);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reads one XML attribute per BDAttribute field, named by the field attribute's caption;
        /// an attribute missing from the element sets the field to the fallback value of its type
        /// instead of leaving it unchanged.
        /// </summary>
        void LoadAttributes(XmlNode Node, BDNode Object)
        {
            FieldInfo[] fieldInfos = Object.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            for (int j = 0; j < fieldInfos.Length; j++)
            {
                var childAttribute = fieldInfos[j].GetCustomAttributes(typeof(BDAttributeAttribute), false).Cast<BDAttributeAttribute>().SingleOrDefault();
                if (childAttribute != null)
                {
                    FieldInfo fieldInfo = fieldInfos[j];

                    string attributeName = childAttribute.Caption;
                    LoadAttribute(Node, attributeName, fieldInfo.FieldType, fieldInfo, Object);
                }
            }
        }

        /// <summary>
        /// Dispatches on the field's type; fields of any other type are left untouched, and enum
        /// fields are read as integers.
        /// </summary>
        private void LoadAttribute(XmlNode Node, string Name, Type TypeInfo, FieldInfo Field, BDNode Object)
        {
            if (TypeInfo == typeof(string))
            {
                string value = LoadStringAttribute(Node, Name);
                Field.SetValue(Object, value);
            }
            if (TypeInfo == typeof(int))
            {
                int value = LoadIntAttribute(Node, Name);
                Field.SetValue(Object, value);
            }
            if (TypeInfo == typeof(double))
            {
                double value = LoadDoubleAttribute(Node, Name);
                Field.SetValue(Object, value);
            }
            if (TypeInfo == typeof(bool))
            {
                bool value = LoadBoolAttribute(Node, Name);
                Field.SetValue(Object, value);
            }
            if (TypeInfo.IsSubclassOf(typeof(Enum)))
            {
                int value = LoadIntAttribute(Node, Name);
                Field.SetValue(Object, value);
            }

        }

        /// <summary>
        /// A missing attribute makes Attribute null, and the exception from reading its Value is
        /// caught to return an empty string.
        /// </summary>
        private string LoadStringAttribute(XmlNode Node, string Name)
        {
            try
            {
                XmlAttribute Attribute = Node.Attributes[Name];
                return Attribute.Value;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns 0 for a missing, empty or unparsable value: "12" gives 12, "abc" gives 0.
        /// </summary>
        private int LoadIntAttribute(XmlNode Node, string Name)
        {
            try
            {
                XmlAttribute Attribute = Node.Attributes[Name];
                if (Attribute == null)
                    return 0;
                if (Attribute.Value == null)
                    return 0;
                if (Attribute.Value == "")
                    return 0;

                return Convert.ToInt32(Attribute.Value);
            }
            catch
            {
                return 0;
            }
        }

        private double LoadDoubleAttribute(XmlNode Node, string Name)
        {
            try
            {
                XmlAttribute Attribute = Node.Attributes[Name];
                return Convert.ToDouble(Attribute.Value);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Only the exact text "true" counts: "True" or "1" give false, as does a missing
        /// attribute.
        /// </summary>
        private bool LoadBoolAttribute(XmlNode Node, string Name)
        {
            try
            {
                XmlAttribute Attribute = Node.Attributes[Name];
                if (Attribute.Value == "true")
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false and logs the exception when any step fails; a failure while building the
        /// tree happens before the file is written.
        /// </summary>
        public bool Save(IECCollector Log, string FileName, BDNode RootObject)
        {
            m_Document = new XmlDocument();
            m_Log = Log;

            try
            {
                m_Log.AddLog(string.Format("Save file: {0}", FileName));
                Save(RootObject, null);

                m_Document.Save(FileName);

            }
            catch (Exception Ex)
            {
                m_Log.AddError(new ECTextEntry("Unexpected exception: " + Ex.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The root call passes a null ParentNode, which is accepted only for an object whose
        /// BDObject type is Root; nested objects are appended under their parent. Attributes are
        /// written before child elements.
        /// </summary>
        private void Save(BDNode Object, XmlNode ParentNode)
        {
            string Caption = BDHelper.GetObjectValue<BDObjectAttribute, string>(Object, x => x.Caption);
            BDObjectType ObjectType = BDHelper.GetObjectValue<BDObjectAttribute, BDObjectType>(Object, x => x.ObjectType);
            if (ParentNode == null && ObjectType != BDObjectType.Root)
            {
                throw new Exception("Save is not possible, no Root object");
            }
            XmlNode Node = m_Document.CreateElement(Caption);
            if (ParentNode == null)
            {
                m_Document.AppendChild(Node);
            }
            else
            {
                ParentNode.AppendChild(Node);
            }
            SaveAttributes(Node, Object);
            SaveChildObjects(Node, Object);
        }

        /// <summary>
        /// A BDChildNode field is written directly under ParentNode as an element named by the
        /// child's own BDObject caption, while Load matches it by the field's caption, so a round
        /// trip needs the two to be equal. A BDChildCollection field gets a wrapper element named
        /// by its caption, holding one element per list item in list order.
        /// </summary>
        private void SaveChildObjects(XmlNode ParentNode, BDNode Object)
        {
            FieldInfo[] fieldInfos = Object.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                var attribute = fieldInfos[i].GetCustomAttributes(typeof(BDChildNodeAttribute), false).Cast<BDChildNodeAttribute>().SingleOrDefault();
                if (attribute != null)
                {
                    FieldInfo fieldInfo = fieldInfos[i];
                    BDNode ChildObject = (BDNode)fieldInfo.GetValue(Object);

                    Save(ChildObject, ParentNode);
                }
                var attributeList = fieldInfos[i].GetCustomAttributes(typeof(BDChildCollectionAttribute), false).Cast<BDChildCollectionAttribute>().SingleOrDefault();
                if (attributeList != null)
                {
                    XmlNode NewParentNode = m_Document.CreateElement(attributeList.Caption);
                    ParentNode.AppendChild(NewParentNode);

                    FieldInfo fieldInfo = fieldInfos[i];
                    IList list = (IList)fieldInfo.GetValue(Object);

                    for (int j = 0; j < list.Count; j++)
                    {
                        Save((BDNode)list[j], NewParentNode);
                    }
                }
            }
        }
        /// <summary>
        /// Writes one XML attribute per BDAttribute field, named by its caption, mirroring
        /// LoadAttributes.
        /// </summary>
        private void SaveAttributes(XmlNode Node, BDNode Object)
        {
            FieldInfo[] fieldInfos = Object.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                var attribute = fieldInfos[i].GetCustomAttributes(typeof(BDAttributeAttribute), false).Cast<BDAttributeAttribute>().SingleOrDefault();
                if (attribute != null)
                {
                    FieldInfo fieldInfo = fieldInfos[i];

                    string name = attribute.Caption;
                    SaveAttribute(Node, name, fieldInfo.FieldType, fieldInfo.GetValue(Object));
                }
            }
        }
        /// <summary>
        /// Types other than string, int, double, bool and enums are not written; enums go out as
        /// their integer value, which LoadAttribute reads back.
        /// </summary>
        private void SaveAttribute(XmlNode Node, string Name, Type TypeInfo, object Value)
        {
            if (TypeInfo == typeof(string))
            {
                SaveAttribute(Node, Name, (string)Value);
            }
            if (TypeInfo == typeof(int))
            {
                SaveAttribute(Node, Name, (int)Value);
            }
            if (TypeInfo == typeof(double))
            {
                SaveAttribute(Node, Name, (double)Value);
            }
            if (TypeInfo == typeof(bool))
            {
                SaveAttribute(Node, Name, (bool)Value);
            }
            if (TypeInfo.IsSubclassOf(typeof(Enum)))
            {
                SaveAttribute(Node, Name, (int)Value);
            }
        }

        private void SaveAttribute(XmlNode Node, string Name, string Value)
        {
            XmlAttribute Attribute = m_Document.CreateAttribute(Name);
            Attribute.Value = Value;
            Node.Attributes.Append(Attribute);
        }

        private void SaveAttribute(XmlNode Node, string Name, int Value)
        {
            XmlAttribute Attribute = m_Document.CreateAttribute(Name);
            Attribute.Value = Value.ToString();
            Node.Attributes.Append(Attribute);
        }

        private void SaveAttribute(XmlNode Node, string Name, double Value)
        {
            XmlAttribute Attribute = m_Document.CreateAttribute(Name);
            Attribute.Value = Value.ToString();
            Node.Attributes.Append(Attribute);
        }

        /// <summary>
        /// Writes lowercase true or false, matching the exact "true" test in LoadBoolAttribute.
        /// </summary>
        private void SaveAttribute(XmlNode Node, string Name, bool Value)
        {
            XmlAttribute Attribute = m_Document.CreateAttribute(Name);
            if (Value)
                Attribute.Value = "true";
            else
                Attribute.Value = "false";
            Node.Attributes.Append(Attribute);
        }
    }
}
