/*
 * Offers fifteen shared, ready-made fonts: Arial, Impact, Tahoma, Times New Roman and Verdana,
 * each at size 12 in regular, bold and italic. Each font is built by a field initializer, sealed
 * once in the static constructor, and then handed out by a read-only property that returns that
 * same field on every call.
 */
namespace Synetors.Documents.Reports.Graphics
{
    public static class Fonts
    {
        /// <summary>
        /// Field initializers run before the static constructor body, so each font already exists
        /// by the time Seal is called on it.
        /// </summary>
        static Font _fontArial = new Font("Arial", 12.0f);
        /// <summary>
        /// The bold and italic variants differ from the regular entry only in the FontStyle
        /// argument; the family name and the size of 12.0 match.
        /// </summary>
        static Font _fontArialBold = new Font("Arial", 12.0f, FontStyle.Bold);
        static Font _fontArialItalic = new Font("Arial", 12.0f, FontStyle.Italic);
        static Font _fontImpact = new Font("Impact", 12.0f);
        static Font _fontImpactBold = new Font("Impact", 12.0f, FontStyle.Bold);
        static Font _fontImpactItalic = new Font("Impact", 12.0f, FontStyle.Italic);
        static Font _fontTahoma = new Font("Tahoma", 12.0f);
        static Font _fontTahomaBold = new Font("Tahoma", 12.0f, FontStyle.Bold);
        static Font _fontTahomaItalic = new Font("Tahoma", 12.0f, FontStyle.Italic);
        static Font _fontTimesNewRoman = new Font("Times New Roman", 12.0f);
        static Font _fontTimesNewRomanBold = new Font("Times New Roman", 12.0f, FontStyle.Bold);
        static Font _fontTimesNewRomanItalic = new Font("Times New Roman", 12.0f, FontStyle.Italic);
        static Font _fontVerdana = new Font("Verdana", 12.0f);
        static Font _fontVerdanaBold = new Font("Verdana", 12.0f, FontStyle.Bold);
        static Font _fontVerdanaItalic = new Font("Verdana", 12.0f, FontStyle.Italic);

        /// <summary>
        /// Runs once, before any of the properties below is first read, so callers never receive
        /// one of these fonts before Seal has been called on it.
        /// </summary>
        static Fonts()
        {
            _fontArial.Seal();
            _fontArialBold.Seal();
            _fontArialItalic.Seal();
            _fontImpact.Seal();
            _fontImpactBold.Seal();
            _fontImpactItalic.Seal();
            _fontTahoma.Seal();
            _fontTahomaBold.Seal();
            _fontTahomaItalic.Seal();
            _fontTimesNewRoman.Seal();
            _fontTimesNewRomanBold.Seal();
            _fontTimesNewRomanItalic.Seal();
            _fontVerdana.Seal();
            _fontVerdanaBold.Seal();
            _fontVerdanaItalic.Seal();
        }

        /// <summary>
        /// Every caller is handed _fontArial, the same sealed font the static constructor prepared.
        /// </summary>
        public static Font Arial
        {
            get
            {
                return _fontArial;
            }
        }

        public static Font ArialBold
        {
            get
            {
                return _fontArialBold;
            }
        }

        public static Font ArialItalic
        {
            get
            {
                return _fontArialItalic;
            }
        }

        public static Font Impact
        {
            get
            {
                return _fontImpact;
            }
        }

        public static Font ImpactBold
        {
            get
            {
                return _fontImpactBold;
            }
        }

        public static Font ImpactItalic
        {
            get
            {
                return _fontImpactItalic;
            }
        }

        public static Font Tahoma
        {
            get
            {
                return _fontTahoma;
            }
        }

        public static Font TahomaBold
        {
            get
            {
                return _fontTahomaBold;
            }
        }

        public static Font TahomaItalic
        {
            get
            {
                return _fontTahomaItalic;
            }
        }

        /// <summary>
        /// The family name passed for this font contains spaces and is given to Font exactly as
        /// written.
        /// </summary>
        public static Font TimesNewRoman
        {
            get
            {
                return _fontTimesNewRoman;
            }
        }

        public static Font TimesNewRomanBold
        {
            get
            {
                return _fontTimesNewRomanBold;
            }
        }

        public static Font TimesNewRomanItalic
        {
            get
            {
                return _fontTimesNewRomanItalic;
            }
        }

        public static Font Verdana
        {
            get
            {
                return _fontVerdana;
            }
        }

        public static Font VerdanaBold
        {
            get
            {
                return _fontVerdanaBold;
            }
        }

        /// <summary>
        /// Last of the fifteen; adding a font takes a field, a Seal call in the static constructor
        /// and a property like this one.
        /// </summary>
        public static Font VerdanaItalic
        {
            get
            {
                return _fontVerdanaItalic;
            }
        }
    }
}
