using System;
using System.Collections.Generic;

namespace SelraNia.Common.Types
{
	/// <summary>
	/// Represents Process Item: Process Item may contain collection of tasks/emails and emails that have several recepients. 
	/// Child items are related to main item with Dependent relation.
	/// </summary>
	public class ProcessItem : IProcessItem
	{
		#region Ctors
		/// <summary>
		/// Creates new instance of the <see cref="SelraNia.Common.Types.ProcessItem"/> class.
		/// </summary>
		public ProcessItem()
		{
			// Both lists start out empty so that callers like ShapeControl can read Children.Count
			// without checking for null. A setter can still assign null later.
			this.parents = new List<long>();
			this.children = new List<long>();
		}
		#endregion

		#region IProcessItem Members
		private	long	id;
		/// <summary>
		/// Gets or sets id: The value is the ID of an email or task.
		/// </summary>
		public	long	ID
		{
			get { return id; }
			set { id = value; }
		}

		private	string	subject;
	
		/// <summary>
		/// Gets or sets the subject of an email or task.
		/// </summary>
		public string Subject
		{
			get { return subject; }
			set { subject = value; }
		}

		private	string		ownerName;
		/// <summary>
		/// Gets or sets the name of the email or task owner
		/// </summary>
		public	string		OwnerName
		{
			get { return ownerName; }
			set { ownerName = value; }
		}

		private	ProcessItemStatus	status;
		/// <summary>
		/// Gets or sets the status of an email or task.
		/// </summary>
		public	ProcessItemStatus	Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>
		/// ShapeControl treats DateTime.MinValue, which is the default value, as meaning no due
		/// date.
		/// </summary>
		private	DateTime	dueDate;

		/// <summary>
		/// Gets or sets the due data of an email or task.
		/// </summary>
		public	DateTime	DueDate
		{
			get { return dueDate; }
			set { dueDate = value; }
		}

		private	string		link;

		/// <summary>
		/// Gets or sets a link to an email or task.
		/// </summary>
		public	string		Link
		{
			get { return link; }
			set { link = value; }
		}

		private	bool		accessible;

		/// <summary>
		/// Returned false When an email or task is not accessible, otherwise return true.
		/// </summary>
		public	bool		Accessible
		{
			get { return accessible; }
			set { accessible = value; }
		}

		/// <summary>
		/// These lists hold the IDs of related items, not the item objects themselves.
		/// </summary>
		private	List<long>	parents;

		/// <summary>
		/// Gets or sets parents of the current item.
		/// </summary>
		public	List<long>	Parents
		{
			get { return parents; }
			set { parents = value; }
		}

		private	List<long>	children;	

		/// <summary>
		/// Gets or sets tasks collection of the current item.
		/// </summary>
		public	List<long>	Children
		{
			get { return children; }
			set { children = value; }
		}
                private int level;

                /// <summary>
                /// Gets or sets item level in hierarchical tree.
		/// </summary>
                public int Level
                {
                    get { return level; }
                    set { level = value; }
                }

                private bool selected;

                /// <summary>
        /// Gets or sets Selected of the current item.
                /// </summary>
                public bool Selected
                {
                    get { return selected; }
                    set { selected = value; }
                }

                /// <summary>
                /// This string is shown exactly as stored, on both the shape and the tooltip.
                /// </summary>
                private string recipients;

                /// <summary>
		/// Gets or sets the recepients email Addresses of an email or task.
		/// </summary>
                public string Recipients
                {
                    get { return recipients; }
                    set { recipients = value; }
                }

		#endregion
	}
}
