using System;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Resources;
using System.Security.Permissions;

namespace Synetors.Documents.Reports.Utils
{
    internal static class Utilities
    {
		/// <summary>
		/// A flag that indicates if we failed to get reflection permissions.
		/// </summary>
		private static bool failedToGetreflectionPermissions = false;

        #region Bidi Text stuff

        /// <summary>
        /// Returns null both for a dead reference and when reading its target throws.
        /// </summary>
        internal static object GetWeakReferenceTarget(WeakReference weakRef)
        {
            try
            {
                if (weakRef == null || !(weakRef.IsAlive))
                    return null;
                else
                    return weakRef.Target;
            }
            catch (InvalidOperationException)
            {
                //accessing a disposed weak ref can raise this 
                return null;
            }
        }

        /// <summary>
        /// Reverses each run of right-to-left characters in place, so the chars come out in visual
        /// order. If permission is denied, the text is returned unchanged.
        /// </summary>
        internal static char[] GetUnicodeSafeCharArray(string text)
        {
			// If the ReflectionPermission has been denied, just return the char array.
			if (failedToGetreflectionPermissions == true)
				return text.ToCharArray();

            // We want the reflection permissions to go away the minute we've retrieved the CharUnicodeInfo type and invoked
            // the GetBidiCategory

			ReflectionPermission reflectionPermissions = new ReflectionPermission(ReflectionPermissionFlag.MemberAccess);
            BidiDirection currentDirection = BidiDirection.LeftToRight;
            int blockStart = 0;
            List<char> chars;
            try
            {
                reflectionPermissions.Assert();
                {
                    chars = new List<char>(text.Length);
                    char[] charArray = text.ToCharArray();

                    for (int i = 0; i < charArray.Length; i++)
                    {
                        char c = charArray[i];
                        BidiDirection currentCategoryDirection = GetBidiCategoryDirection(text, i);

                        // Neutral characters (None) never change the current direction. They take
                        // on the direction of the run they fall in.
                        if (currentCategoryDirection != BidiDirection.None &&
                            currentCategoryDirection != currentDirection)
                        {
                            currentDirection = currentCategoryDirection;
                            blockStart = i;
                        }

                        switch (currentDirection)
                        {
                            case BidiDirection.LeftToRight:
                                chars.Add(c);
                                break;

                            case BidiDirection.RightToLeft:
                                // Inserting each right-to-left char at the start of its run
                                // reverses the run. For example, the run ABC in right-to-left
                                // comes out as CBA.
                                chars.Insert(blockStart, c);
                                break;

                            // This branch cannot be reached, because currentDirection is only ever
                            // set to LeftToRight or RightToLeft, so no character is dropped.
                            default:
                                // do nothing for None direction
                                break;
                        }
                    }
                }
            }
            catch (System.Security.SecurityException)
            {
				// We completely failed to get reflection permissions
				// May as well be sure we don't even try again (until the page is reloaded).
				failedToGetreflectionPermissions = true;

                // Fallback to a straight char array rather than responding to the security exception
				return text.ToCharArray();
            }
            return chars.ToArray();
        }

        private enum BidiDirection
        {
            None = 0,
            LeftToRight = 1,
            RightToLeft = 2
        }

        /// <summary>
        /// Uses reflection to call a non-public framework method to get the character's category.
        /// If it cannot be called, the result stays 0, which is treated as LeftToRight.
        /// </summary>
        private static BidiDirection GetBidiCategoryDirection(string text, int charIndex)
        {
            object[] parameters = new object[] { text, charIndex };

            int resultInt = 0;
            
			if (canInvokeGetBidiCategoryMethod)
            {
                try
                {
					if (GetBidiCategoryMethodInfo != null)
					{
						// The method is static, so the target argument is ignored.
						object resultObject = GetBidiCategoryMethodInfo.Invoke(TypeCharUnicodeInfo, getBidiCategoryBindingFlags, null, parameters, System.Globalization.CultureInfo.InvariantCulture);
						resultInt = (int)resultObject;
					}
					else
					{
						// GetBidiCategoryMethodInfo failed (and should never be called again, so just store the state and stop trying).
						canInvokeGetBidiCategoryMethod = false;
						DebugProxy.Fail("Failed to get GetBidiCategoryMethodInfo");
					}
                }
                catch (MemberAccessException)
                {
                    // Record that we're not going to be able to call this method again.
                    // Fallback and assume LeftToRight text.
                    canInvokeGetBidiCategoryMethod = false;
                    DebugProxy.Fail("Failed to invoke GetBidiCategoryMethod");
                }
            }

            switch (resultInt)
            {
                // LeftToRight
                case 0: // LeftToRight
                case 1: // LeftToRightEmbedding
                case 2: // LeftToRightOverride
                    return BidiDirection.LeftToRight;

                // RightToLeft
                case 3: // RightToLeftArabic
                case 4: // RightToLeft
                case 5: // RightToLeftEmbedding
                case 6: // RightToLeftOverride
                    return BidiDirection.RightToLeft;

                case 7: // PopDirectionalFormat
                case 8: // NonSpacingMark
                case 9: // BoundaryNeutral
                case 10: // ArabicNumber
                case 11: // CommonNumberSeparator
                case 12: // EuropeanNumber
                case 13: // EuropeanNumberSeparator
                case 14: // EuropeanNumberTerminator
                case 15: // ArabicNumberSeparator
                case 16: // OtherNeutral
                case 17: // Whitespace
                case 18: // BlockSeparator
                    return BidiDirection.None;
            }
            // Any category outside 0 to 18 is treated as LeftToRight.
            DebugProxy.Fail("Unknown Bidi Category");
            return BidiDirection.LeftToRight;
        }

        #endregion //Bidi Text Stuff


        #region Reflection Stuff

		// Fields for storing member infos for different Silverlight versions.
		private static BindingFlags getBidiCategoryBindingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.InvokeMethod;

        // Flag that indicates if a we can call this reflection method
        private static bool canInvokeGetBidiCategoryMethod = true;

        #region Properties

        /// <summary>
        /// Property to get the CharUnicodeInfo.Type.
        /// </summary>
		private static Type typeCharUnicodeInfo;
        private static Type TypeCharUnicodeInfo
        {
            get
            {
                if (typeCharUnicodeInfo == null)
                    typeCharUnicodeInfo = typeof(System.Globalization.CharUnicodeInfo);

                return typeCharUnicodeInfo;
            }
        }

        /// <summary>
        /// Property to get the non-public CharUnicodeInfo.GetBidiCategory(String, Int32) method.
        /// </summary>
		private static MethodInfo getBidiCategoryMethodInfo;
        private static MethodInfo GetBidiCategoryMethodInfo
        {
            get
            {
                if (getBidiCategoryMethodInfo == null)
                    getBidiCategoryMethodInfo = TypeCharUnicodeInfo.GetMethod("GetBidiCategory", getBidiCategoryBindingFlags);

                return getBidiCategoryMethodInfo;
            }
        }

        #endregion // Properties
        #endregion

        /// <summary>
        /// Font resources are looked up by name inside this assembly's component path.
        /// </summary>
        internal static StreamResourceInfo FromNameInternal(string name)
        {
            string uri = "DalbeLor.Documents.Reports.v11.2;component/System/Fonts/" + name;
            return System.Windows.Application.GetResourceStream(new Uri(uri, UriKind.Relative));
        }
	}
}
