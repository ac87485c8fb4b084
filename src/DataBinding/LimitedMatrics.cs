/*
 * A WPF validation rule that accepts text only if it parses as a decimal lying within Min to Max
 * inclusive, and otherwise returns a failed result with a message.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Globalization;

namespace XSpliteS.DataBinding
{
    public class LimitedMatrics : ValidationRule
    {
        private decimal min;

        
        public decimal Min {
            get {
                return min;
              
            }
            set {
              min = value;  
            }
        }
        /// <summary>
        /// Max starts at decimal.MaxValue and min at zero, so without settings only negative
        /// numbers fail the range check.
        /// </summary>
        private decimal max = Decimal.MaxValue;
        public decimal Max {
            get {
                return max;
            }
            set {
                max = value;
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            decimal d = 0;
            try {
                // Empty text skips parsing and is checked as 0. A null or non-string value throws
                // inside the try and is reported as illegal characters. With Min 1 and Max 10,
                // "12" fails the range test and "abc" fails parsing.
                if(((string)value).Length>0)
                d = decimal.Parse((string)value,NumberStyles.Any);
            }
            catch(Exception e) {
                return new ValidationResult(false, "Illegal characters.");
            }
            if (d < Min || d > Max) {
                return new ValidationResult(false,
                    "Not in the range " + Min + " to " + Max + ".");
            } else {
                return new ValidationResult(true, null);
            }
        }     
    }
}
