using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using Synetors;


namespace Synetors.Controls.Charts
{
    public abstract class ConditionalStyleRule : DependencyObject
    {
        /// <summary>
        /// Returns the style to use for the item, or null when the rule does not match.
        /// </summary>
        public abstract Style EvaluateCondition(object item);

        /// <summary>
        /// Gets or sets a Style to consider applying.
        /// </summary>
        public Style StyleToApply { get; set; }
    }

    /// <summary> 
	/// A StyleSelector is used to select the style used to render an item in response to a data item.
	/// </summary> 
	/// <remarks>
	/// <para class="body"> 
	/// The base implementation selects no style.
	/// </para>
	/// </remarks>
	public class StyleSelector
    {
		/// <summary>  
		/// Selects a Style instance based on a particular value from a collection of data items.
		/// </summary>
		/// <param name="item">The value for which to select the particular style.</param> 
		/// <param name="container">The container instance.</param> 
		/// <returns>The selected style, or null if no style applies.</returns>
		public virtual Style SelectStyle(object item, DependencyObject container)
        {
            return null;
        }
    }

	/// <summary> 
	/// A selector type that determines the appropriate style to apply to a data item by evaluating its rules in the configured order.
	/// </summary> 
    /// <seealso cref="Synetors.Controls.Charts.StyleSelector"/> 
	public class ConditionalStyleSelector : StyleSelector
    {
		/// <summary>
		/// Initializes a new instance of the ConditionalStyleSelector type.
		/// </summary> 
		public ConditionalStyleSelector()
        {
            Rules = new ObservableCollection<ConditionalStyleRule>();
        }

        /// <summary>
        /// Gets or sets the rules to apply.
        /// </summary>
        /// <value>
        /// A System.Collections.ObjectModel.ObservableCollection&lt;ConditionalStyleRule&gt;.
        /// </value>
        public ObservableCollection<ConditionalStyleRule> Rules
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the style defined by the first rule that evaluates to true against the item.
        /// </summary>
        /// <param name="item">The instance of the data item.</param>
        /// <param name="container">The container.</param>
        /// <returns>
        /// A System.Windows.Style.
        /// </returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Rules are checked in collection order and the first non-null style wins, so order
            // sets priority; a null Rules collection throws here.
            foreach (ConditionalStyleRule rule in Rules)
            {
                Style style = rule.EvaluateCondition(item);
                if (style != null)
                {
                    return style;
                }
            }
            // Falls back to the base selector, which returns null, when no rule matches.
            return base.SelectStyle(item, container);
        }
    }
	/// <summary> 
	/// Provides a base Rule class with a ValueMemberPath property that can be bound to a property of a data item.   
	/// </summary> 
    /// <seealso cref="Synetors.Controls.Charts.PropertyValueConditionalStyleRule"/> 
    /// <seealso cref="Synetors.Controls.Charts.EqualToConditionalStyleRule"/> 
	public abstract class PropertyValueConditionalStyleRule : ConditionalStyleRule
    {
        private const string ValueMemberPathPropertyName = "ValueMemberPath";

        #region Dependency Properties


        /// <summary> 
        /// Identifies the ValueMemberPath dependency property. 
        /// </summary> 
        /// <value>Identifies the ValueMemberPath dependency property.</value> 
        /// <remarks> 
        /// <para class="body"> 
        /// The value of the property associated with this dependency property is a path to a property of a data item in a collection. 
        /// </para>
        /// <para class="note">
        /// <b>Note:</b> The value of the ValueMemberPath property may be a NULL reference or an empty String. 
        /// </para> 
        /// </remarks> 
        public static readonly DependencyProperty ValueMemberPathProperty =
            DependencyProperty.Register(ValueMemberPathPropertyName, typeof(string), typeof(PropertyValueConditionalStyleRule),
                                    new PropertyMetadata(null, OnValueMemberPathChanged));

        #endregion //Dependency Properties

        /// <summary>
        /// Evaluates this rule to determine if the style should be applied.
        /// </summary>
        /// <param name="item">The instance of the item.</param>
        /// <returns>
        /// A System.Windows.Style.
        /// </returns>
        public override Style EvaluateCondition(object item)
        {
            // A new accessor is created for every evaluation, so changes to ValueMemberPath take
            // effect at once.
            FastReflectionHelper accessor = new FastReflectionHelper();
            accessor.PropertyName = this.ValueMemberPath;

            object value = accessor.GetPropertyValue(item);

            if (EvaluateConditionAgainstPropertyValue(value))
            {
                // A matching rule whose StyleToApply is null returns null, so the selector moves
                // on to the next rule.
                return this.StyleToApply;
            }

            return null;
        }

        /// <summary>
        /// Evaluates the condition against a property value.
        /// </summary>
        /// <param name="value">The value of the property.</param>
        /// <returns></returns>
        public abstract bool EvaluateConditionAgainstPropertyValue(object value);

        /// <summary>
        /// Gets or sets a path to the value from the underlying data item.
        /// </summary>
        public string ValueMemberPath
        {
            get { return GetValue(ValueMemberPathProperty) as string; }
            set { SetValue(ValueMemberPathProperty, value); }
        }


        #region Callback

        private static void OnValueMemberPathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion //Callback
    }

    /// <summary>
    /// Provides a style if the item's property is equal to the value.
    /// </summary>
    /// <seealso cref="Synetors.Controls.Charts.EqualToConditionalStyleRule"/> 
    /// <seealso cref="Synetors.Controls.Charts.PropertyValueConditionalStyleRule"/> 
    public class EqualToConditionalStyleRule : PropertyValueConditionalStyleRule
    {
        private const string ComparisonValuePropertyName = "ComparisonValue";

        #region Dependency Properties

        /// <summary> 
        /// Identifies the ComparisonValue dependency property. 
        /// </summary> 
        /// <value>Identifies the ComparisonValue dependency property.</value> 
        /// <remarks> 
        /// <para class="body"> 
        /// The value of the property associated with this dependency property defines a value against which a value of a scanned data item is compared. If the value of a property of a scanned data item is equal to the ComparisonValue, the a custom style is applied.
        /// </para> 
        /// </remarks> 
        public static readonly DependencyProperty ComparisonValueProperty =
            DependencyProperty.Register(ComparisonValuePropertyName, typeof(object), typeof(EqualToConditionalStyleRule),
                                    new PropertyMetadata(null, OnComparisonValueChanged));

        #endregion //Dependency Properties

        /// <summary>
        /// Evaluates the condition against a property value.
        /// </summary>
        /// <param name="value">The value of the property.</param>
        /// <returns>
        /// True to indicate that the style should be used.
        /// </returns>
        public override bool EvaluateConditionAgainstPropertyValue(object value)
        {
            // A null ComparisonValue matches only a null property value.
            if (this.ComparisonValue == null)
            {
                return value == null;
            }
            // Equality uses the comparison value's own Equals, so types must match; the string "5"
            // is not equal to the double 5.
            return this.ComparisonValue.Equals(value);
        }

        ///<summary>
        ///Gets or sets the comparison value. Set to null to evaluate for a null value.
        ///</summary>
        public object ComparisonValue
        {
            get { return GetValue(ComparisonValueProperty); }
            set { SetValue(ComparisonValueProperty, value); }
        }

        #region Callback

        private static void OnComparisonValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion //Callback
    }

	/// <summary> 
	/// Provides a style selector that pseudo-randomly selects a brush, based on the data item, to use to fill in instances of the Path type. 
	/// </summary> 
    /// <seealso cref="Synetors.Controls.Charts.StyleSelector"/> 
	public class RandomFillStyleSelector : StyleSelector
    {

		/// <summary> 
		/// Initializes a new instance of the RandomFillStyleSelector type.
		/// </summary>
		public RandomFillStyleSelector()
        {
            this.Brushes = new BrushCollection();
        }

        /// <summary>
        /// Gets or sets the brushes to use.
        /// </summary>
        public BrushCollection Brushes
        {
            get;
            set;
        }
		/// <summary>  
		/// Analyzes a particular data item and selects a style in response.
		/// </summary> 
		/// <param name="item">The instance of the data item.</param> 
		/// <param name="container">The container.</param>
		/// <returns>An instance of the Style type.</returns> 
		/// <remarks>
		/// <para class="body"> 
		/// The brush is chosen from the Brushes collection using the hash code of the data item, so the same item always receives the same brush. 
		/// </para>
		/// </remarks> 
		public override Style SelectStyle(object item, DependencyObject container)
        {
            if (this.Brushes != null && this.Brushes.Count > 0)
            {
                // A new Style is built on every call, so equal items get equal brushes but not the
                // same Style instance.
                Style s = new Style();
                s.TargetType = typeof(Path);
                // Seeding Random with the item's hash code makes the choice repeatable for an item
                // whose hash is stable; a null item throws here.
                Brush b = this.Brushes[new Random(item.GetHashCode()).Next(0, this.Brushes.Count)];
                s.Setters.Add(new Setter(Shape.FillProperty, b));
                return s;
            }
            return base.SelectStyle(item, container);
        }
    }

	/// <summary>
	///  Provides a style selector type that pseudo-randomly selects a style from a collection, based on the data item.
	/// </summary> 
    /// <seealso cref="Synetors.Controls.Charts.StyleSelector"/> 
	public class RandomSelectStyleSelector : StyleSelector
    {
		/// <summary> 
		/// Initializes a new instance of the RandomSelectStyleSelector type.
		/// </summary>
		public RandomSelectStyleSelector()
        {
            this.Styles = new ObservableCollection<Style>();
        }
        /// <summary>
        /// Gets or sets a collection of styles from which to select.
        /// </summary>
        public ObservableCollection<Style> Styles
        {
            get;
            set;
        }
		/// <summary> 
		/// Selects a style at random from a collection of styles.
		/// </summary> 
		/// <param name="item">The instance of the data item.</param>
		/// <param name="container">The container.</param>
		/// <remarks> 
		/// <para class="body"> 
		/// The style is chosen using the hash code of the data item, so the same item always receives the same style. 
		/// </para> 
		/// </remarks> 

		public override Style SelectStyle(object item, DependencyObject container)
        {
            // Unlike the brush selector, there is no null check on the collection, so a null
            // Styles throws, as does a null item below.
            if (this.Styles.Count > 0)
            {
                return this.Styles[new Random(item.GetHashCode()).Next(0, this.Styles.Count)];
            }
            return base.SelectStyle(item, container);
        }
    }
}
