using System;
using System.Collections.Generic;

namespace SelraNia.Common.Types
{
    /// <summary>
    /// Defines interface for item, which can be included to business process is it supposed 
    /// to be activities/tasks, emails, pages or others.
    /// </summary>
    public interface IProcessItem
    {
        /// <summary>
        /// Gets or sets item Identificator.
        /// </summary>
        long ID { get; set; }

        /// <summary>
        /// Gets or sets item subject
        /// </summary>
        string Subject { get; set; }

        /// <summary>
        /// Gets or sets item name of the creator
        /// </summary>
        string OwnerName { get; set; }

        /// <summary>
        /// Gets or sets item status.
        /// </summary>
        ProcessItemStatus Status { get; set; }

        /// <summary>
        /// Gets or sets item due date.
        /// </summary>
        DateTime DueDate { get; set; }

        /// <summary>
        /// Gets or sets item Url.
        /// </summary>
        string Link { get; set; }

        /// <summary>
        /// Returns true when item is accessible for current user,
        /// otherwise returns false
        /// </summary>
        bool Accessible { get; set; }

        /// <summary>
        /// Gets or sets parents of the current item.
        /// </summary>
        List<long> Parents { get; set; }

        /// <summary>
        /// Gets or sets children of the current item.
        /// </summary>
        List<long> Children { get; set; }

        /// <summary>
        /// Gets or sets item level in hierarchical tree.
        /// </summary>
        int Level { get; set; }

        /// <summary>
        /// Gets or sets item selected status in hierarchical tree.
        /// </summary>
        bool Selected { get; set; }

        /// <summary>
        /// Gets or sets recipients email Addresses
        /// </summary>     
        string Recipients { get; set; }
    }
}
