/*
 * Declares an empty MACRO class in the model namespace, with no members.
 */
using XSpliteS.GUII;
using XSpliteS.GUII.Dlg;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace XSpliteS.Model
{
    class MACRO
    {
    }
}
