using System;
using System.Linq;

namespace SelraNia.Common.Types
{
	/// <summary>
	/// Defines colections of enum constants.
	/// </summary>
	public enum ProcessItemStatus
	{
		/// <summary>
		/// Email item is in draft state in the case of email. 
		/// Task status is pending in the case of task.
		/// </summary>
		Draft = 0,

		/// <summary>
		/// Email item is active state and there was at least one reply/forward.
		/// Task status is In Progress.
		/// </summary>
		Active = 1,

		/// <summary>
		/// Email item is completed or all replies are read.
		/// Task status is completed or suppressed.
		/// </summary>
		Completed = 2,

		/// <summary>
		/// Email is considered suppressed, note that this is different from <see cref="ProcessItemStatus.Completed"/>.
		/// </summary>
		Suppressed = 3,

		/// <summary>
		/// Email is completed or all replies are read.
		/// </summary>
		Sent = 4,
	}
}
