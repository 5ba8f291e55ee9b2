/*
 * Holds a list of users, each with an ID, a first and a second name, and builds a display name for
 * a user from whichever name parts are set.
 */
using System.Collections.Generic;

using ErrorCollector;

namespace BasicData
{
	[BDObject("BDUsers", BDObjectType.Node)]
	public class BDUsers : BDNode
	{
        private IECCollector m_ErrorCollector;
		[BDChildCollection("Users", typeof(User))]
		private List<User> m_UserList;

        public IECCollector ErrorCollector
        {
            get { return m_ErrorCollector; }
        }

		/// <summary>
		/// Returns the stored list itself, so changes made by callers change this object's users.
		/// </summary>
		public List<User> UserList
		{
			get { return m_UserList; }
		}

		public BDUsers()
			: base()
		{
			m_UserList = new List<User>();
		}
		/// <summary>
		/// Only this constructor creates an error collector; after the parameterless one,
		/// ErrorCollector returns null.
		/// </summary>
		public BDUsers(BDXMLManager XMLManager)
			: base(XMLManager)
		{
			m_UserList = new List<User>();
		    m_ErrorCollector = new ECBaseCollector();
		}

        [BDObject("User", BDObjectType.Node)]
        public class User : BDNode
        {
            [BDAttribute("UserID")]
            private int m_UserID;
            [BDAttribute("FirstName")]
            private string m_FirstName;
            [BDAttribute("SecondName")]
            private string m_SecondName;

            public int UserID
            {
                get { return m_UserID; }
                set { m_UserID = value; }
            }
            public string FirstName
            {
                get { return m_FirstName; }
                set { m_FirstName = value; }
            }
            public string SecondName
            {
                get { return m_SecondName; }
                set { m_SecondName = value; }
            }
            public string CompleteName
            {
                // With UserID 42: both names "" gives "42"; "X" and "" gives "X"; "X" and "Y"
                // gives "X Y". The name fields start as null rather than "", and null never equals
                // "", so two null names skip every check and the format gives a single space.
                get 
                {
                    if((FirstName == "") && (SecondName == ""))
                    {
                        return UserID.ToString();
                    }
                    if(FirstName == "")
                    {
                        return SecondName;
                    }
                    if(SecondName == "")
                    {
                        return FirstName;
                    }
                    return string.Format("{0} {1}", FirstName, SecondName);
                }
            }

            public User()
                : base()
            {

            }

            public User(BDXMLManager XMLManager)
                : base(XMLManager)
            {

            }

            
        }

		
	}
}
