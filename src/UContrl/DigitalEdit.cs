/*
 * Provides TextBox subclasses for numeric entry. DigitalEdit filters keys in OnKeyDown, and
 * DigitalSpinEdit adds mouse-wheel stepping on top of it. DigitalEdit2 and DigPortEdit hold
 * integers. In each, OnPreviewKeyDown stops unwanted keys, OnTextInput clamps to MaximumValue as
 * characters arrive, and OnLostFocus applies both bounds; DigPortEdit also guards the minimum
 * while typing. NumberExEdit holds a decimal shown with a " mm" suffix. The suffix is stripped on
 * focus or mouse press so the number can be edited. On focus loss the value is checked, warned
 * about, replaced by any violated bound and given the suffix again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.ComponentModel;
using XSpliteS.GUII.Dlg;
using MessageBox = System.Windows.MessageBox;

namespace XSpliteS.UContrl
{
    /// <summary>
    /// TextBox whose KeyDown lets digit keys from the top row and the numeric keypad, plus the
    /// keypad decimal key while the text has no '.', pass unhandled. Every other key, Enter
    /// included, is marked handled.
    /// </summary>
    public class DigitalEdit : TextBox
    {
        public DigitalEdit()
        {

        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            TextBox textbox = (TextBox)e.Source;
            string content = textbox.Text;
            // Keypad digits and the keypad decimal key share one branch, because the decimal key
            // is allowed only once.
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key == Key.Decimal)
            {
                // The test looks for a literal '.' in the text, not for the current culture's
                // decimal separator.
                if (textbox.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else if (e.Key >= Key.D0 && e.Key <= Key.D9)
            {
                e.Handled = false;
            }
            else if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }
            else
            {
                // Letters, the main-row period and minus, Backspace, Delete and the arrow keys all
                // end up here.
                e.Handled = true;
            }


        }
    }

    /// <summary>
    /// Integer TextBox kept within MinimumValue..MaximumValue, which default to 0 and 20. Typing is
    /// clamped against the maximum only; the minimum is applied when focus is lost.
    /// </summary>
    public class DigitalEdit2 : TextBox
    {
        /// <summary>
        /// Registered as an attached property, so XAML can set it on any element. The wrappers
        /// below read and write it on this box. Its default is 0.
        /// </summary>
        public static DependencyProperty MinimumValueProperty = DependencyProperty.RegisterAttached("MinimumValue",
            typeof(int), typeof(DigitalEdit2), new FrameworkPropertyMetadata(int.Parse("0")));

        public static DependencyProperty MaximumValueProperty = DependencyProperty.RegisterAttached("MaximumValue",
            typeof(int), typeof(DigitalEdit2), new FrameworkPropertyMetadata(int.Parse("20")));


        /// <summary>
        /// Lower bound, applied only when the box loses focus.
        /// </summary>
        public int MinimumValue
        {
            get => (int)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }
        /// <summary>
        /// Upper bound, checked on each text input and again on focus loss.
        /// </summary>
        public int MaximumValue
        {
            get => (int)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }


        public DigitalEdit2() { }



        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Runs before the key reaches the text, so marking a key handled here keeps it from
        /// editing. Digits from either row, Enter, Backspace and the Left and Right arrows pass.
        /// Every other key is marked handled, Delete and minus included.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            TextBox textbox = (TextBox)e.Source;
            string content = textbox.Text;
            Key key = e.Key;
            // The three nested tests form one rule: a key is blocked only when it is neither a
            // keypad digit, nor a top-row digit, nor one of the four editing keys.
            if (!(key >= Key.NumPad0 && key <= Key.NumPad9))
            {
                if (!(key >= Key.D0 && key <= Key.D9))
                {
                    if (!(key == Key.Enter || key == Key.Back || key == Key.Right || key == Key.Left))
                    {
                        e.Handled = true;
                    }
                }
            }
            base.OnPreviewKeyDown(e);
        }
        /// <summary>
        /// Checks the value both before and after the base call inserts the typed characters. If
        /// the old text is already above MaximumValue, the typed input is dropped and the text is
        /// reset to the maximum. Otherwise the input is applied, and a result above the maximum is
        /// replaced by it.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            String content = "";

            TextBox textbox = (TextBox)e.Source;

            int val = 0;
            // TryParse leaves val at 0 for empty or non-numeric text, so an empty box always
            // accepts the input.
            int.TryParse(textbox.Text, out val);

            if (val <= MaximumValue)
            {
                base.OnTextInput(e);

                content = textbox.Text;

                int.TryParse(content, out val);
                // Example with MaximumValue 20: text "5" plus a typed "7" gives "57", which becomes
                // "20".
                if (val > MaximumValue)
                {
                    textbox.Text = MaximumValue.ToString();
                    // Moving SelectionStart to the text length places the caret after the last
                    // digit of the replaced text.
                    int len = textbox.Text.Length;
                    textbox.SelectionStart = len;
                    return;
                }
            }
            else
            {
                // The typed character is discarded here and the caret is not repositioned.
                textbox.Text = MaximumValue.ToString();
            }
        }

        /// <summary>
        /// Applies both bounds once editing ends. Empty or non-numeric text parses to 0, so it
        /// becomes MinimumValue whenever the minimum is 0 or more. Because the test is &lt;=, a
        /// value equal to the minimum is rewritten: "05" with minimum 5 becomes "5".
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            TextBox textbox = (TextBox)e.Source;
            int val = 0;
            int.TryParse(textbox.Text, out val);
            if (val > MaximumValue)
            {
                textbox.Text = MaximumValue.ToString();
                return;
            }

            if (val <= MinimumValue)
            {
                textbox.Text = MinimumValue.ToString();
            }

        }

    }

    /// <summary>
    /// Decimal TextBox whose text carries a " mm" suffix while it is not being edited. The suffix
    /// is removed on focus and mouse press, and put back on focus loss after the bounds are
    /// applied. getValue parses the suffix away, so callers should read the number through getValue
    /// or getIntValue rather than through Text.
    /// </summary>
    public class NumberExEdit : TextBox
    {
        /// <summary>
        /// 小数位数
        /// </summary>    
        public static DependencyProperty decimalCountProperty;
        /// <summary>
        /// Registered in the static constructor with a default of 0, so setValue keeps three
        /// decimals unless this is set to 2.
        /// </summary>
        [Bindable(true)]
        public int decimalCount
        {
            get { return (int)GetValue(decimalCountProperty); }
            set { SetValue(decimalCountProperty, value); }
        }
        /// <summary>
        /// 最小值，必须
        /// </summary>
        public static DependencyProperty MinimumValueProperty;
        /// <summary>
        /// 最大値，可选
        /// </summary>
        public static DependencyProperty MaximumValueProperty;
        /// <summary>
        /// Starts as NaN, the same value the EnableAllowMinusValue callback would set for that
        /// flag's default of true. Writing EnableAllowMinusValue overwrites this with 0 or NaN,
        /// both through its setter and through its callback on a change, so a custom minimum has to
        /// be set after that flag.
        /// </summary>
        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }
        /// <summary>
        /// Defaults to double.MaxValue, so the top is limited only once a value is given.
        /// OnLostFocus replaces anything above it with the maximum.
        /// </summary>
        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }
        /// <summary>
        /// 是否可以输入负数
        /// </summary>
        public static DependencyProperty EnableAllowMinusValueProperty;

        /// <summary>
        /// The setter also drives MinimumValue: false sets it to 0 and true sets it to NaN. Every
        /// comparison with NaN is false, which turns off the minimum checks below. XAML and
        /// bindings write the dependency property directly without calling this setter; its
        /// change callback does the same for them.
        /// </summary>
        public bool EnableAllowMinusValue
        {
            get => (bool)GetValue(EnableAllowMinusValueProperty);
            set
            {
                SetValue(EnableAllowMinusValueProperty, value);
                if (!EnableAllowMinusValue)
                {
                    this.MinimumValue = 0;
                }
                else
                {
                    this.MinimumValue = double.NaN;
                }
            }
        }
        public NumberExEdit()
        {
            // Turns off drag-and-drop, so text cannot be dropped into the box.
            this.AllowDrop = false;
        }
        /// <summary>
        /// Registers all four dependency properties. MinimumValue, MaximumValue and
        /// EnableAllowMinusValue are registered as attached; decimalCount is registered as a normal
        /// property.
        /// </summary>
        static NumberExEdit()
        {
            MinimumValueProperty = System.Windows.DependencyProperty.RegisterAttached("MinimumValue",
            typeof(double), typeof(NumberExEdit), new FrameworkPropertyMetadata(double.NaN));
            MaximumValueProperty = System.Windows.DependencyProperty.RegisterAttached("MaximumValue",
               typeof(double), typeof(NumberExEdit), new FrameworkPropertyMetadata(double.MaxValue));
            EnableAllowMinusValueProperty = System.Windows.DependencyProperty.RegisterAttached("EnableAllowMinusValue",
              typeof(bool), typeof(NumberExEdit), new FrameworkPropertyMetadata(true,
                  (d, e) => ((NumberExEdit)d).MinimumValue = (bool)e.NewValue ? double.NaN : 0));
            decimalCountProperty = DependencyProperty.Register("decimalCount", typeof(int),
                  typeof(NumberExEdit), new FrameworkPropertyMetadata(0));
        }

        /// <summary>
        /// Returns text unchanged when it already contains "mm". Otherwise it truncates to two
        /// decimals (keepCount 2) or three (any other count) and appends " mm"; empty text becomes
        /// "0 mm". Trace with "1.23456": n is 7 and index is 1, so keepCount 2 gives "1.23 mm" and
        /// 3 gives "1.234 mm".
        /// </summary>
        private string KeepValidCount(string strValue, int keepCount)
        {
            string strResult = strValue;
            if (!strValue.Contains("mm"))
            {

                string temp = strValue;
                int n = strValue.Length;
                // Uses the current culture's decimal separator, the same one value.ToString()
                // writes in setValue. An index of 0 or -1 leaves the digits untouched.
                int index = strValue.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                if (n == 0)
                {
                    temp = "0";
                }
                else if (index > 0)
                {
                    if (2 == keepCount)
                    {
                        // n - index counts the separator plus the digits after it, so at least 3
                        // means there are two or more decimals to cut down to two.
                        if ((n - index) >= 3)
                            temp = strValue.Substring(0, index + 3);
                        else
                            temp = strValue;
                    }
                    else
                    {
                        if ((n - index) >= 4)
                            temp = strValue.Substring(0, index + 4);
                        else
                            temp = strValue;
                    }
                }
                string strRes = temp + " mm" ;
                strResult = strRes;
            }
            return strResult;
        }
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Console.WriteLine("++++++++++++++++");
        }
        /// <summary>
        /// Strips the suffix on a mouse press so only the number is left to edit. Replace removes
        /// every "mm" and Trim then drops the spaces: "12.5 mm" becomes "12.5".
        /// </summary>
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBox text = (TextBox)e.Source;
            string content = text.Text;
            string temp = " mm";
            if (content.Contains(temp))
            {
                string content2 = content.Replace("mm", "");
                string value = content2.Trim(' ');
                text.Text = value;
            }

            base.OnMouseDown(e);
        }
        /// <summary>
        /// Runs when editing ends. It reports an out-of-range value through AlarmError, replaces it
        /// with the violated bound, and appends " mm". With EnableAllowMinusValue false and
        /// MinimumValue 0, "-3" shows the dialog and becomes "0 mm". With MaximumValue 200, "300"
        /// becomes "200 mm". Empty text reads as 0, and no decimals are trimmed here.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            TextBox text = (TextBox)e.Source;
            string strValue = text.Text;

            string temp = " mm";
            double dCurValue = 0;
            {
                dCurValue = getValue();
                AlarmError(dCurValue);
            }

            if (!EnableAllowMinusValue)
            {
                if (dCurValue < 0)
                {
                    strValue = MinimumValue.ToString();
                }
            }
            // Applies only to a positive minimum: NaN and 0 both fail this test, and a minimum of
            // 0 is already handled by the negative check above. A value equal to the minimum is
            // also rewritten, as MinimumValue.ToString().
            if (MinimumValue > 0)
            {
                if (getValue() <= MinimumValue)
                {
                    strValue = MinimumValue.ToString();
                }
            }

            // The maximum check comes last, so when the two bounds conflict the maximum wins.
            if (dCurValue > MaximumValue)
            {
                strValue = MaximumValue.ToString();
            }

            // Text is written only when strValue lacks the suffix. A bound replacement never
            // includes the suffix, so it is always written; text that was never stripped and
            // needed no bound is left as it is.
            if (!strValue.Contains(temp))
            {
                text.Text = strValue + temp;
                e.Handled = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Strips the suffix in the same way as OnMouseDown, then selects everything so that typing
        /// replaces the whole number. The input method editor is then turned off for this box.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            TextBox text = (TextBox)e.Source;
            string content = text.Text;
            string temp = " mm";
            if (content.Contains(temp))
            {
                string content2 = content.Replace("mm", "");
                string value = content2.Trim(' ');
                text.Text = value;
            }
            text.SelectAll();

            System.Windows.Input.InputMethodState im_state = System.Windows.Input.InputMethodState.Off;
            System.Windows.Input.InputMethod.SetPreferredImeState(this, im_state);
        }

        /// <summary>
        /// Always blocks the space key, and blocks both minus keys (main row and keypad) while
        /// negatives are off. All other keys are left to the TextBox.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            Console.WriteLine("{0}", e.Handled);
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            if (!EnableAllowMinusValue)
            {
                if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }
        protected override void OnTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
            base.OnMouseLeave(e);
        }
        private string int_value_to_string(int value)
        {
            string s_value = value.ToString() + " mm";
            return s_value;
        }
        /// <summary>
        /// Appends the suffix without cutting any decimals, unlike setValue.
        /// </summary>
        private string double_value_to_string(double value)
        {
            string s_value = value.ToString() + " mm";
            return s_value;
        }

        /// <summary>
        /// Empty text gives 0 without calling the parser. Every "mm" is removed and the surrounding
        /// whitespace trimmed first, so "12.5 mm" and "12.5" reach the parser alike.
        /// </summary>
        private double string_to_double_value(string strValuemm)
        {
            double result = 0;
            if (strValuemm.Length > 0)
            {
                string temp;
                if (strValuemm.Contains("mm"))
                {
                    temp = strValuemm.Replace("mm", "");
                    temp = temp.Trim();
                }
                else
                {
                    temp = strValuemm.Trim();
                }
                result = UtilityDll.MyDoubleParse(temp);
            }
            return result;
        }

        /// <summary>
        /// The cast truncates toward zero, so 3.9 gives 3 and -3.9 gives -3.
        /// </summary>
        public int getIntValue()
        {
            string text = this.Text;
            double valData = string_to_double_value(text);
            int intValue = (int)valData;
            return intValue;
        }

        /// <summary>
        /// Reads Text with or without the suffix. OnLostFocus calls it both before and during its
        /// bounds checks.
        /// </summary>
        public double getValue()
        {
            double data = 0;
            string text = this.Text;
            data = string_to_double_value(text);
            return data;
        }

        /// <summary>
        /// Writes the value with its suffix, truncating rather than rounding. decimalCount 2 keeps
        /// two decimals and any other count, 0 included, keeps three; 3.14159 gives "3.14 mm" or
        /// "3.141 mm". Text with no decimal separator is kept whole, so 123456 gives "123456 mm".
        /// </summary>
        public void setValue(double value)
        {
            int decimalCount = this.decimalCount;
            string content = value.ToString();

            string strNew = content;
            int n = content.Length;
            int index = content.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            if (index > 0)
            {
                if (2 == decimalCount)
                {
                    if ((n - index) >= 3)
                        strNew = content.Substring(0, index + 3);
                    else
                        strNew = content;
                }
                else
                {
                    if ((n - index) >= 4)
                        strNew = content.Substring(0, index + 4);
                    else
                        strNew = content;
                }
            }
            else
            {
                strNew = content;
            }

            // Setting Text here does not go through OnLostFocus, so the value is not checked
            // against MinimumValue or MaximumValue.
            this.Text = strNew + " mm";
        }


        /// <summary>
        /// Only warns; the correction itself happens afterwards in OnLostFocus. It is active only
        /// while negatives are off. The message joins the localized text with the bounds, for
        /// example "&lt;text&gt; , 0---200".
        /// </summary>
        private void AlarmError(double curValue)
        {
            if (!EnableAllowMinusValue)
            {
                if (MinimumValue <= curValue && curValue <= MaximumValue)
                {
                    return;
                }
                TipDlg tip = new TipDlg();
                string language = switch_language(Model.Global.languageId);
                string contexts_error = String.Format("{0} , {1}---{2}", language, MinimumValue, MaximumValue);
                tip.SetInfor(contexts_error);
                tip.ShowDialog();
            }
        }

        public string switch_language(string lang)
        {
            // Builds the path <App_path>/Data/Language/<lang>.txt and reads the Invalid entry of
            // the CheckCondition section through UtilityDll.ReadIniData.
            string language = Model.Global.App_path + @"/Data/Language/" + lang + ".txt";
            string infor = UtilityDll.ReadIniData("CheckCondition", "Invalid", "Invalid data", language);
            return infor;
        }
    }
    /// 旋转 小数字框
    public class DigitalSpinEdit : DigitalEdit
    {/* 输入数字，鼠标滚轮上下滚动 可以加减  */
        /// <summary>
        /// Key filtering is inherited from DigitalEdit's OnKeyDown; this class adds only the wheel.
        /// </summary>
        public DigitalSpinEdit()
        {

        }

        /// <summary>
        /// Wheel up adds 1 and wheel down subtracts 1. The new value is written only when it is
        /// above 0, so the wheel never takes the field below 1. Empty text, and text that is not
        /// a whole number, is left alone.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            int delta = e.Delta;
            int val = 0;
            System.Windows.Controls.TextBox box = e.Source as System.Windows.Controls.TextBox;
            if (box != null)
            {
                string text = box.Text;
                if (int.TryParse(text, out val))
                {
                    // Only the sign of Delta counts, so one event changes the value by exactly 1
                    // whatever its size.
                    if (delta > 0)
                    {
                        val++;
                    }
                    else if (delta < 0)
                    {
                        val--;
                    }
                    if (val > 0)
                    {
                        box.Text = val.ToString();
                    }
                }
            }

            base.OnMouseWheel(e);
        }
    }

    /// <summary>
    /// Integer TextBox held within MinimumValue..MaximumValue, defaulting to 0 and 20. Unlike
    /// DigitalEdit2, it also enforces the minimum while typing and on every text change, once the
    /// text has as many digits as the minimum.
    /// </summary>
    public class DigPortEdit : TextBox
    {
        /// <summary>
        /// Same defaults as DigitalEdit2 (0 and 20), but registered under DigPortEdit, so each
        /// class has its own properties.
        /// </summary>
        public static DependencyProperty MinimumValueProperty = DependencyProperty.RegisterAttached("MinimumValue",
           typeof(int), typeof(DigPortEdit), new FrameworkPropertyMetadata(int.Parse("0")));

        public static DependencyProperty MaximumValueProperty = DependencyProperty.RegisterAttached("MaximumValue",
            typeof(int), typeof(DigPortEdit), new FrameworkPropertyMetadata(int.Parse("20")));


        /// <summary>
        /// Enforced in four places: Backspace in OnPreviewKeyDown, OnTextInput, OnLostFocus and
        /// OnTextChanged.
        /// </summary>
        public int MinimumValue
        {
            get => (int)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }
        public int MaximumValue
        {
            get => (int)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }


        public DigPortEdit() { }



        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Lets through the same keys as DigitalEdit2, but refuses Backspace while the whole text
        /// parses to a value at or below MinimumValue. Backspace on a larger value still deletes,
        /// and OnTextChanged may then raise the result: with minimum 5, "12" becomes "1" and then
        /// "5".
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            System.Windows.Controls.TextBox textbox = (System.Windows.Controls.TextBox)e.Source;
            string strData = textbox.Text;
            Key key = e.Key;
            if ((key >= Key.NumPad0 && key <= Key.NumPad9) || (key >= Key.D0 && key <= Key.D9) || key == Key.Enter || key == Key.Back || key == Key.Right || key == Key.Left)
            {
                if (key == Key.Back)
                {
                    int data = 0;
                    if (int.TryParse(strData, out data) && data <= MinimumValue)
                    {
                        e.Handled = true;
                    }
                }
            }
            else
            {
                e.Handled = true;
            }


            base.OnPreviewKeyDown(e);
        }
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            String content = "";

            System.Windows.Controls.TextBox textbox = (System.Windows.Controls.TextBox)e.Source;

            int val = 0;
            int.TryParse(textbox.Text, out val);

            if (val <= MaximumValue)
            {
                base.OnTextInput(e);

                content = textbox.Text;

                int.TryParse(content, out val);
                // Because the test is >=, a value equal to the maximum is rewritten too; the text
                // stays the same but the caret moves to the end. Execution then continues to the
                // minimum test below.
                if (val >= MaximumValue)
                {
                    textbox.Text = MaximumValue.ToString();
                    int len = textbox.Text.Length;
                    textbox.SelectionStart = len;
                }

                // val is the value after insertion, so a "0" typed into an empty box with minimum
                // 1 becomes "1". Text shorter than the minimum's digits may still grow into range.
                if (val <= MinimumValue && content.Length >= MinimumValue.ToString().Length)
                {
                    textbox.Text = MinimumValue.ToString();
                    int len = textbox.Text.Length;
                    textbox.SelectionStart = len;
                    return;
                }
            }
            else
            {
                // The typed character is discarded and the text reset to the maximum, as in
                // DigitalEdit2.
                textbox.Text = MaximumValue.ToString();
            }
        }

        /// <summary>
        /// Same rules as DigitalEdit2's OnLostFocus, so empty or non-numeric text becomes
        /// MinimumValue.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            System.Windows.Controls.TextBox textbox = (System.Windows.Controls.TextBox)e.Source;
            int val = 0;
            int.TryParse(textbox.Text, out val);
            if (val > MaximumValue)
            {
                textbox.Text = MaximumValue.ToString();
                return;
            }

            if (val <= MinimumValue)
            {
                textbox.Text = MinimumValue.ToString();
            }

        }

        /// <summary>
        /// Catches text set from code as well as typed text. Replacing Text here raises TextChanged
        /// again, but the second pass already sees the minimum and stops. Empty or non-numeric text,
        /// and text with fewer digits than the minimum, is left unchanged.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            string text = string.Empty;
            text = this.Text;
            int value = 0;
            {
                if (int.TryParse(text, out value))
                {
                    if (value < MinimumValue && text.Length >= MinimumValue.ToString().Length)
                    {
                        this.Text = MinimumValue.ToString();
                    }
                }
            }
            base.OnTextChanged(e);
        }


    }

}
