/*
 * Treats the category text as a resource key and looks it up in SR's resource manager.
 */
using System;
using System.ComponentModel;

namespace Synetors.Reports
{
	/// <summary>
	/// Provides a way to localize categories.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		public LocalizedCategoryAttribute(string category) : base(category)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			// A missing key returns null here, and CategoryAttribute then keeps the key text.
			return SR.ResourceManager.GetString(value);
		}
	}
}
