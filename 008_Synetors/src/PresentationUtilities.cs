using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Synetors
{
	/// <summary>
	/// Helpers for keyboard input and bindings.
	/// </summary>
	public static class PresentationUtilities
	{
		/// <summary>
		/// The key of the event; for a key pressed with Alt (a system key), the key itself.
		/// </summary>
		public static Key GetKey(KeyEventArgs e)
		{
			return e.Key == Key.System ? e.SystemKey : e.Key;
		}

		/// <summary>
		/// True when no modifier key other than the given ones is pressed.
		/// </summary>
		public static bool HasNoOtherModifiers(ModifierKeys allowed)
		{
			return (Keyboard.Modifiers & ~allowed) == ModifierKeys.None;
		}

		/// <summary>
		/// True when the given modifier keys are pressed.
		/// </summary>
		public static bool IsModifierPressed(ModifierKeys modifiers)
		{
			return (Keyboard.Modifiers & modifiers) == modifiers;
		}

		/// <summary>
		/// True when exactly the given modifier keys are pressed, not counting the ignored ones.
		/// </summary>
		public static bool IsModifierPressed(ModifierKeys modifiers, ModifierKeys ignore)
		{
			return (Keyboard.Modifiers & ~ignore) == modifiers;
		}

		/// <summary>
		/// A binding whose path is made of the parts' parameters, in order: "(0).(1)...".
		/// </summary>
		public static Binding CreateBinding(BindingPart[] parts)
		{
			CoreUtilities.ValidateNotNull(parts);

			object[] parameters = parts.Select(p => p.PathParameter).ToArray();

			if (parameters.Length == 0 || parameters.Contains(null))
				throw new ArgumentException();

			string path = string.Join(".", Enumerable.Range(0, parameters.Length).Select(i => "(" + i + ")"));

			return new Binding { Path = new PropertyPath(path, parameters) };
		}
	}

	/// <summary>
	/// One step of a binding path made by <see cref="PresentationUtilities.CreateBinding"/>.
	/// </summary>
	public class BindingPart
	{
		/// <summary>The property of the step: a DependencyProperty, PropertyInfo or the FieldInfo of a DependencyProperty.</summary>
		public object PathParameter { get; set; }
	}

	/// <summary>
	/// The source of a command: the command and what runs it.
	/// </summary>
	public class CommandSource
	{
		public ICommand Command { get; set; }
	}

	/// <summary>
	/// An object commands can be run on.
	/// </summary>
	public interface ICommandTarget
	{
		bool SupportsCommand(ICommand command);

		object GetParameter(CommandSource source);
	}
}
