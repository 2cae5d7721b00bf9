/*
 * Marks a property with the type of a validator to run on it; AllowMultiple lets one property
 * carry several, and MetadataAttribute exposes ValidatorType as MEF export metadata.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.ComponentModel.Composition;

	#endregion // Using Directives

	[AttributeUsage( AttributeTargets.Property, AllowMultiple = true )]
	[MetadataAttribute]
	internal sealed class ModelPropertyValidatorAttribute : Attribute
	{
		internal ModelPropertyValidatorAttribute( Type validatorType )
		{
			DataContract.NotNull( validatorType, "validatorType" );
			this.ValidatorType = validatorType;
		}

		#region Properties

		#region Internal

		internal Type ValidatorType { get; set; }

		#endregion // Internal
		#endregion // Properties
	}
}
