/*
 * A Silverlight application that starts a MainPage and supplies product sample data, plus two
 * helpers that sort integer stock counts into four named ranges. App hooks its own startup, exit
 * and unhandled-exception events. When no debugger is attached, it marks the exception handled and
 * later rethrows the message as a JavaScript error in the hosting page. Product.LoadData builds
 * the sample list. InventoryLevelsGroupByComparer and InventoryLevelsGroupItemHeaderConverter use
 * the same boundaries of 10, 50 and 75, so a value's group key and its header text always name the
 * same range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
//Synetors namespaces
using Synetors.Controls.Grids;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Globalization;


namespace XamWebGridCustomGrouping
{
    public partial class App : Application
    {
        /// <summary>
        /// Subscribes to the lifetime events before InitializeComponent runs, so the handlers are
        /// in place before any startup code raises an exception.
        /// </summary>
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            // Loads the XAML-declared resources and settings for the application object.
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs once at startup. It makes a fresh MainPage the single root visual; Silverlight
        /// accepts RootVisual being set only once per application.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Creates the page here, at startup, so any constructor failure reaches
            // Application_UnhandledException, which is already subscribed.
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Under a debugger the exception is left unhandled, so the debugger breaks on it.
        /// Otherwise it is swallowed and reported to the page, and the plug-in keeps running.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!System.Diagnostics.Debugger.IsAttached)
            {

                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                e.Handled = true;
                // BeginInvoke queues the report on the UI dispatcher instead of running it inside
                // the exception callback. Access to the browser DOM from HtmlPage has to happen on
                // that thread.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        /// <summary>
        /// Turns the exception into a JavaScript error thrown in the host page, so the browser's
        /// own error reporting shows it. Any failure while doing so is caught and dropped.
        /// </summary>
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            // The empty catch keeps a failed report, for example when the page does not allow
            // script access, from raising yet another exception out of this queued callback.
            try
            {
                // The stack trace is appended straight after the message with no separator.
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Makes the text safe inside a double-quoted JavaScript string literal.
                // Backslashes are doubled first, because the later replacements add backslashes
                // that must stay single. Double quotes become single quotes so the literal is not
                // cut short. "\r\n" is replaced before "\n" and "\r", so "a\r\nb" becomes a\nb
                // with one line break rather than two.
                errorMsg = errorMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");

                // Evaluates a throw statement in the page. The resulting script error appears in
                // the browser's error UI with the fixed prefix before the message.
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Source data for the scenario
    /// </summary>
    public class Product : INotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-properties: a setter assigns the value and does nothing else.
        /// </summary>
        public int UnitsOnOrder { get; set; }
        public string ProductName { get; set; }
        public string QuantityPerUnit { get; set; }
        public double UnitPrice { get; set; }
        /// <summary>
        /// Holds the stock count that the range helpers below are built for. In the sample data it
        /// runs from 0 to 125.
        /// </summary>
        public int UnitsInStock { get; set; }
        public int ReorderLevel { get; set; }

        /// <summary>
        /// Builds a new collection of 77 fixed products on every call, in the order they are added.
        /// Callers share no state, and a caller that changes its copy does not affect later calls.
        /// </summary>
        public static ObservableCollection<Product> LoadData()
        {
            // An ObservableCollection raises CollectionChanged when items are added or removed
            // after binding, so a bound view follows changes to the list itself.
            ObservableCollection<Product> products = new ObservableCollection<Product>();
            // Sample values cover every stock range. Chai has 39 in stock, so it falls in the
            // 10-49 "insufficient" range. Chef Anton's Gumbo Mix at 0 is "critical", and Grandma's
            // Boysenberry Spread at 120 is "normal".
            products.Add(new Product() { ProductName = "Chai", QuantityPerUnit = "10 boxes x 20 bags", UnitPrice = 18, UnitsInStock = 39, UnitsOnOrder = 0, ReorderLevel = 10 });
            products.Add(new Product() { ProductName = "Chang", QuantityPerUnit = "24 - 12 oz bottles", UnitPrice = 19, UnitsInStock = 17, UnitsOnOrder = 40, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Aniseed Syrup", QuantityPerUnit = "12 - 550 ml bottles", UnitPrice = 10, UnitsInStock = 13, UnitsOnOrder = 70, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Chef Anton's Cajun Seasoning", QuantityPerUnit = "48 - 6 oz jars", UnitPrice = 22, UnitsInStock = 53, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Chef Anton's Gumbo Mix", QuantityPerUnit = "36 boxes", UnitPrice = 21.35, UnitsInStock = 0, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Grandma's Boysenberry Spread", QuantityPerUnit = "12 - 8 oz jars", UnitPrice = 25, UnitsInStock = 120, UnitsOnOrder = 0, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Uncle Bob's Organic Dried Pears", QuantityPerUnit = "12 - 1 lb pkgs.", UnitPrice = 30, UnitsInStock = 15, UnitsOnOrder = 0, ReorderLevel = 10 });
            products.Add(new Product() { ProductName = "Northwoods Cranberry Sauce", QuantityPerUnit = "12 - 12 oz jars", UnitPrice = 40, UnitsInStock = 6, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Mishi Kobe Niku", QuantityPerUnit = "18 - 500 g pkgs.", UnitPrice = 97, UnitsInStock = 29, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Ikura", QuantityPerUnit = "12 - 200 ml jars", UnitPrice = 31, UnitsInStock = 31, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Queso Cabrales", QuantityPerUnit = "1 kg pkg.", UnitPrice = 21, UnitsInStock = 22, UnitsOnOrder = 30, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Queso Manchego La Pastora", QuantityPerUnit = "10 - 500 g pkgs.", UnitPrice = 38, UnitsInStock = 86, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Konbu", QuantityPerUnit = "2 kg box", UnitPrice = 6, UnitsInStock = 24, UnitsOnOrder = 0, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Tofu", QuantityPerUnit = "40 - 100 g pkgs.", UnitPrice = 23.25, UnitsInStock = 35, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Genen Shouyu", QuantityPerUnit = "24 - 250 ml bottles", UnitPrice = 15.5, UnitsInStock = 39, UnitsOnOrder = 0, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Pavlova", QuantityPerUnit = "32 - 500 g boxes", UnitPrice = 17.45, UnitsInStock = 29, UnitsOnOrder = 0, ReorderLevel = 10 });
            products.Add(new Product() { ProductName = "Alice Mutton", QuantityPerUnit = "20 - 1 kg tins", UnitPrice = 39, UnitsInStock = 0, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Carnarvon Tigers", QuantityPerUnit = "16 kg pkg.", UnitPrice = 62.5, UnitsInStock = 42, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Teatime Chocolate Biscuits", QuantityPerUnit = "10 boxes x 12 pieces", UnitPrice = 9.2, UnitsInStock = 25, UnitsOnOrder = 0, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Sir Rodney's Marmalade", QuantityPerUnit = "30 gift boxes", UnitPrice = 81, UnitsInStock = 40, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Sir Rodney's Scones", QuantityPerUnit = "24 pkgs. x 4 pieces", UnitPrice = 10.0, UnitsInStock = 3, UnitsOnOrder = 40, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Gustaf's Knäckebröd", QuantityPerUnit = "24 - 500 g pkgs.", UnitPrice = 21, UnitsInStock = 104, UnitsOnOrder = 0, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Tunnbröd", QuantityPerUnit = "12 - 250 g pkgs.", UnitPrice = 9, UnitsInStock = 61, UnitsOnOrder = 0, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Guaraná Fantástica", QuantityPerUnit = "12 - 355 ml cans", UnitPrice = 4.5, UnitsInStock = 20, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "NuNuCa Nuß-Nougat-Creme", QuantityPerUnit = "20 - 450 g glasses", UnitPrice = 14, UnitsInStock = 76, UnitsOnOrder = 0, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Gumbär Gummibärchen", QuantityPerUnit = "100 - 250 g bags", UnitPrice = 31.23, UnitsInStock = 15, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Schoggi Schokolade", QuantityPerUnit = "100 - 100 g pieces", UnitPrice = 43.9, UnitsInStock = 49, UnitsOnOrder = 0, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Rössle Sauerkraut", QuantityPerUnit = "25 - 825 g cans", UnitPrice = 45.6, UnitsInStock = 26, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Thüringer Rostbratwurst", QuantityPerUnit = "50 bags x 30 sausgs.", UnitPrice = 123.79, UnitsInStock = 0, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Nord-Ost Matjeshering", QuantityPerUnit = "10 - 200 g glasses", UnitPrice = 25.89, UnitsInStock = 10, UnitsOnOrder = 0, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Gorgonzola Telino", QuantityPerUnit = "12 - 100 g pkgs", UnitPrice = 12.5, UnitsInStock = 0, UnitsOnOrder = 70, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Mascarpone Fabioli", QuantityPerUnit = "24 - 200 g pkgs.", UnitPrice = 32, UnitsInStock = 9, UnitsOnOrder = 40, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Geitost", QuantityPerUnit = "500 g", UnitPrice = 2.5, UnitsInStock = 112, UnitsOnOrder = 0, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Sasquatch Ale", QuantityPerUnit = "24 - 12 oz bottles", UnitPrice = 14, UnitsInStock = 111, UnitsOnOrder = 0, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Steeleye Stout", QuantityPerUnit = "24 - 12 oz bottles", UnitPrice = 18, UnitsInStock = 20, UnitsOnOrder = 0, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Inlagd Sill", QuantityPerUnit = "24 - 250 g  jars", UnitPrice = 19, UnitsInStock = 112, UnitsOnOrder = 0, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Gravad lax", QuantityPerUnit = "12 - 500 g pkgs.", UnitPrice = 26, UnitsInStock = 11, UnitsOnOrder = 50, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Côte de Blaye", QuantityPerUnit = "12 - 75 cl bottles", UnitPrice = 263.5, UnitsInStock = 17, UnitsOnOrder = 0, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Chartreuse verte", QuantityPerUnit = "750 cc per bottle", UnitPrice = 18, UnitsInStock = 69, UnitsOnOrder = 0, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Boston Crab Meat", QuantityPerUnit = "24 - 4 oz tins", UnitPrice = 18.4, UnitsInStock = 123, UnitsOnOrder = 0, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Jack's New England Clam Chowder", QuantityPerUnit = "12 - 12 oz cans", UnitPrice = 9.65, UnitsInStock = 85, UnitsOnOrder = 0, ReorderLevel = 10 });
            products.Add(new Product() { ProductName = "Singaporean Hokkien Fried Mee", QuantityPerUnit = "32 - 1 kg pkgs.", UnitPrice = 14, UnitsInStock = 26, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Ipoh Coffee", QuantityPerUnit = "16 - 500 g tins", UnitPrice = 46, UnitsInStock = 17, UnitsOnOrder = 10, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Gula Malacca", QuantityPerUnit = "20 - 2 kg bags", UnitPrice = 19.45, UnitsInStock = 27, UnitsOnOrder = 0, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Røgede sild", QuantityPerUnit = "1k pkg.", UnitPrice = 9.5, UnitsInStock = 5, UnitsOnOrder = 70, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Spegesild", QuantityPerUnit = "4 - 450 g glasses", UnitPrice = 12, UnitsInStock = 95, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Zaanse koeken", QuantityPerUnit = "10 - 4 oz boxes", UnitPrice = 9.5, UnitsInStock = 36, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Chocolade", QuantityPerUnit = "10 pkgs.", UnitPrice = 12.75, UnitsInStock = 15, UnitsOnOrder = 70, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Maxilaku", QuantityPerUnit = "24 - 50 g pkgs.", UnitPrice = 20, UnitsInStock = 10, UnitsOnOrder = 60, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Valkoinen suklaa", QuantityPerUnit = "12 - 100 g bars", UnitPrice = 16.25, UnitsInStock = 65, UnitsOnOrder = 0, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Manjimup Dried Apples", QuantityPerUnit = "50 - 300 g pkgs.", UnitPrice = 53, UnitsInStock = 20, UnitsOnOrder = 0, ReorderLevel = 10 });
            products.Add(new Product() { ProductName = "Filo Mix", QuantityPerUnit = "16 - 2 kg boxes", UnitPrice = 7, UnitsInStock = 38, UnitsOnOrder = 0, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Perth Pasties", QuantityPerUnit = "48 pieces", UnitPrice = 32.8, UnitsInStock = 0, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Tourtière", QuantityPerUnit = "16 pies", UnitPrice = 7.45, UnitsInStock = 21, UnitsOnOrder = 0, ReorderLevel = 10 });
            products.Add(new Product() { ProductName = "Pâté chinois", QuantityPerUnit = "24 boxes x 2 pies", UnitPrice = 24, UnitsInStock = 115, UnitsOnOrder = 0, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Gnocchi di nonna Alice", QuantityPerUnit = "24 - 250 g pkgs.", UnitPrice = 38, UnitsInStock = 21, UnitsOnOrder = 10, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Ravioli Angelo", QuantityPerUnit = "24 - 250 g pkgs.", UnitPrice = 19.5, UnitsInStock = 36, UnitsOnOrder = 0, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Escargots de Bourgogne", QuantityPerUnit = "24 pieces", UnitPrice = 13.25, UnitsInStock = 62, UnitsOnOrder = 0, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Raclette Courdavault", QuantityPerUnit = "5 kg pkg.", UnitPrice = 55, UnitsInStock = 79, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Camembert Pierrot", QuantityPerUnit = "15 - 300 g rounds", UnitPrice = 34, UnitsInStock = 19, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Sirop d'érable", QuantityPerUnit = "24 - 500 ml bottles", UnitPrice = 28.5, UnitsInStock = 113, UnitsOnOrder = 0, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Tarte au sucre", QuantityPerUnit = "48 pies", UnitPrice = 49.3, UnitsInStock = 17, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Vegie-spread", QuantityPerUnit = "15 - 625 g jars", UnitPrice = 43.9, UnitsInStock = 24, UnitsOnOrder = 0, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Wimmers gute Semmelknödel", QuantityPerUnit = "20 bags x 4 pieces", UnitPrice = 33.25, UnitsInStock = 22, UnitsOnOrder = 80, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Louisiana Fiery Hot Pepper Sauce", QuantityPerUnit = "32 - 8 oz bottles", UnitPrice = 21.05, UnitsInStock = 76, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Louisiana Hot Spiced Okra", QuantityPerUnit = "24 - 8 oz jars", UnitPrice = 17, UnitsInStock = 4, UnitsOnOrder = 100, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Laughing Lumberjack Lager", QuantityPerUnit = "24 - 12 oz bottles", UnitPrice = 14, UnitsInStock = 52, UnitsOnOrder = 0, ReorderLevel = 10 });
            products.Add(new Product() { ProductName = "Scottish Longbreads", QuantityPerUnit = "10 boxes x 8 pieces", UnitPrice = 12.50, UnitsInStock = 6, UnitsOnOrder = 10, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Gudbrandsdalsost", QuantityPerUnit = "10 kg pkg.", UnitPrice = 36, UnitsInStock = 26, UnitsOnOrder = 0, ReorderLevel = 15 });
            products.Add(new Product() { ProductName = "Outback Lager", QuantityPerUnit = "24 - 355 ml bottles", UnitPrice = 15, UnitsInStock = 15, UnitsOnOrder = 10, ReorderLevel = 30 });
            products.Add(new Product() { ProductName = "Fløtemysost", QuantityPerUnit = "10 - 500 g pkgs.", UnitPrice = 21.50, UnitsInStock = 26, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Mozzarella di Giovanni", QuantityPerUnit = "24 - 200 g pkgs.", UnitPrice = 34.8, UnitsInStock = 14, UnitsOnOrder = 0, ReorderLevel = 0 });
            products.Add(new Product() { ProductName = "Röd Kaviar", QuantityPerUnit = "24 - 150 g jars", UnitPrice = 15, UnitsInStock = 101, UnitsOnOrder = 0, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Longlife Tofu", QuantityPerUnit = "5 kg pkg.", UnitPrice = 10, UnitsInStock = 4, UnitsOnOrder = 20, ReorderLevel = 5 });
            products.Add(new Product() { ProductName = "Rhönbräu Klosterbier", QuantityPerUnit = "24 - 0.5 l bottles", UnitPrice = 7.75, UnitsInStock = 125, UnitsOnOrder = 0, ReorderLevel = 25 });
            products.Add(new Product() { ProductName = "Lakkalikööri", QuantityPerUnit = "500 ml", UnitPrice = 18, UnitsInStock = 57, UnitsOnOrder = 0, ReorderLevel = 20 });
            products.Add(new Product() { ProductName = "Original Frankfurter grüne Soße", QuantityPerUnit = "12 boxes", UnitPrice = 13, UnitsInStock = 32, UnitsOnOrder = 0, ReorderLevel = 15 });
            // The caller receives the only reference to the new collection.
            return products;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Declared to satisfy INotifyPropertyChanged. A binding engine subscribes to it when a
        /// Product is bound.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
    /// <summary>
    /// Equality comparer on ints that treats all values in one stock range as the same key. The
    /// ranges are 0-9, 10-49, 50-74 and 75 and above.
    /// </summary>
    public class InventoryLevelsGroupByComparer : IEqualityComparer<int>
    {
        /// <summary>
        /// Returns true for every pair, so GetHashCode alone decides which values end up together.
        /// Where hash codes differ, a hash-based lookup keeps the values apart before Equals is
        /// ever asked.
        /// </summary>
        public bool Equals(int x, int y)
        {
            return true;
        }

        /// <summary>
        /// Maps each range to the hash code of a fixed label string, so all values in a range share
        /// one code. For example, 3 and 7 both give "critical".GetHashCode(), while 12 gives
        /// "insufficient".GetHashCode().
        /// </summary>
        public int GetHashCode(int obj)
        {
            // Boundaries are checked in ascending order with inclusive lower and exclusive upper
            // limits. So 10 falls in "insufficient" and 75 in "normal". Negative numbers skip
            // every branch and hash as themselves, so each negative value keeps its own code.
            if (obj >= 0 && obj < 10)
                return "critical".GetHashCode();
            else if (obj >= 10 && obj < 50)
                return "insufficient".GetHashCode();
            else if (obj >= 50 && obj < 75)
                return "low".GetHashCode();
            else if (obj >= 75)
                return "normal".GetHashCode();
            else
                return obj.GetHashCode();
        }
    }
    /// <summary>
    /// One-way binding converter that turns a stock count into a header label. Its boundaries match
    /// InventoryLevelsGroupByComparer, so the label agrees with the group the value was placed in.
    /// </summary>
    public class InventoryLevelsGroupItemHeaderConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The value must be a boxed int; any other type makes the cast throw InvalidCastException,
        /// and null throws NullReferenceException. The targetType, parameter and culture arguments
        /// are ignored.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int item = (int)value;
            // The same range tests as the comparer, in the same order. For 39 the first test fails
            // and the second matches, giving "Insufficient stock level ( < 50 items )". A value of
            // 75 matches the last range test. A negative value falls through to its plain ToString
            // text.
            if (item >= 0 && item < 10)
                return "Critical stock level ( < " + 10 + " items )";
            else if (item >= 10 && item < 50)
                return "Insufficient stock level ( < " + 50 + " items )";
            else if (item >= 50 && item < 75)
                return "Low stock level ( < " + 75 + " items )";
            else if (item >= 75)
                return "Normal stock level ( > " + 75 + " items )";
            else
                return item.ToString();
        }

        /// <summary>
        /// Only one-way conversion is provided. A two-way binding that tries to write a header back
        /// receives NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
