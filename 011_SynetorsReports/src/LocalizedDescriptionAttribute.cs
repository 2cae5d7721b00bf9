/*
 * Treats the description text as a resource key and replaces it with SR's localized string the
 * first time Description is read.
 */
using System;
using System.ComponentModel;

namespace Synetors.Reports
{
	/// <summary>
	/// Provides a way to localize descriptions.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private bool _loaded;

		public LocalizedDescriptionAttribute(string description) : base(description)
		{
		}

		public override string Description
		{
			get
			{
				if (!_loaded)
				{
					_loaded = true;
					// base.Description still holds the key at this point, and writing
					// DescriptionValue changes what every later read returns.
					DescriptionValue = SR.ResourceManager.GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
}
