namespace Synetors.Models.Data.Bindings
{
    /// <summary>
    /// Base class of the typed converters used by bindings between values of two types.
    /// </summary>
    /// <typeparam name="TFrom">Source value type.</typeparam>
    /// <typeparam name="TTo">Target value type.</typeparam>
    public abstract class DataConverter<TFrom, TTo> : IDataConverter
    {
        /// <summary>
        /// Converts a source value to the target type.
        /// </summary>
        public abstract TTo Convert(TFrom value, IConvertContext context);

        /// <summary>
        /// Converts a target value back to the source type.
        /// </summary>
        public abstract TFrom ConvertBack(TTo value, IConvertContext context);

        /// <summary>
        /// Called once a converted value has been stored in the target and its value bindings
        /// applied. Does nothing by default.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="result">Converted value.</param>
        /// <param name="context">Evaluation context of the binding.</param>
        public virtual void NotifyConvertBindingApplied(object value, object result, IConvertContext context)
        {
        }

        /// <summary>
        /// Called once a value converted back has been stored in the source. Does nothing by
        /// default.
        /// </summary>
        /// <param name="value">Target value.</param>
        /// <param name="result">Value converted back.</param>
        /// <param name="context">Evaluation context of the binding.</param>
        public virtual void NotifyConvertBackBindingApplied(object value, object result, IConvertContext context)
        {
        }

        object IDataConverter.Convert(object value, IConvertContext context)
        {
            return Convert((TFrom)value, context);
        }

        object IDataConverter.ConvertBack(object value, IConvertContext context)
        {
            return ConvertBack((TTo)value, context);
        }
    }
}
