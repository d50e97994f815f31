/*
 * A Button that carries a Guid ProfileId as a bindable property, read-only from code and set
 * through bindings or SetValue.
 */
using System;
using Xamarin.Forms;
using RalneNix.Models;
using RalneNix.Core;


namespace RalneNix.Pages
{
	public class SelectProfileButton : Button
	{
		public static readonly BindableProperty ProfileIdProperty = BindableProperty.Create ("ProfileId", typeof(Guid), typeof(SelectProfileButton));

		public Guid ProfileId {
			get {
				return (Guid)GetValue (SelectProfileButton.ProfileIdProperty);
			}
		}
	}
}
