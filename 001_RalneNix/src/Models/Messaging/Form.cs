using System.Collections.Generic;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// A messaging form to render and fill in. Question and QuestionType are the form's subject
    /// fields; a new message cannot be sent from a form without them.
    /// </summary>
    public class Form
    {
        /// <summary>
        /// Never null; the fields in display order.
        /// </summary>
        public List<FormItem> Items { get; set; } = new List<FormItem>();

        public FormItem Question { get; set; }

        public FormItem QuestionType { get; set; }
    }
}
