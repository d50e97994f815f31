/*
 * Pairs a chosen security question with answer text and shows a masked placeholder only while the
 * selection is still the question answered earlier. The earlier question id is captured once, in
 * the constructor. If the constructor gets null, no existing answer is ever reported.
 */
using RalneNix.Models.Settings;
using PropertyChanged;
using System;

namespace RalneNix.AppShell.ViewModels.Settings
{
	[AddINotifyPropertyChangedInterface]
	public class UserSecurityAnswer
	{
		public UserSecurityAnswer(SecurityQuestion answeredQuestion)
		{
			RecordedQuestionId = answeredQuestion?.QuestionId;

			SelectedQuestion = answeredQuestion;
		}

		public SecurityQuestion SelectedQuestion { get; set; }

		public string AnswerPlaceholder
		{
			get
			{
				if (HasExistingAnswer == false)
				{
					return "";
				}

				return "*****";
			}
		}

		public string AnswerText { get; set; }

		#region Private Methods

		private Guid? RecordedQuestionId { get; }

		private bool HasExistingAnswer => RecordedQuestionId != null && RecordedQuestionId == SelectedQuestion?.QuestionId;

		#endregion
	}
}
