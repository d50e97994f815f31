/*
 * Chooses the row template for message detail items: secure messages get MessageTemplate, and
 * every other item gets TransactionTemplate.
 */
using RalneNix.AppShell.Messaging;
using RalneNix.AppShell.ViewModels.Messaging;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace RalneNix.AppShell.Messaging
{
	public class MessageDetailDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate TransactionTemplate { get; set; }
		public DataTemplate MessageTemplate { get; set; }
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Every item must be a ThreadTransactionSummaryViewModel, because any other type fails
			// this cast.
			var lineItem = (ThreadTransactionSummaryViewModel)item;

			if (!lineItem.IsSecureMessage)
			{
				return TransactionTemplate;
			}
			else
			{
				return MessageTemplate;
			}
		}
	}
}
