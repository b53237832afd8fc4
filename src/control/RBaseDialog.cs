/*
 * Declares a UserControl whose OnInitialized override has an empty body.
 */
using System;
using System.Windows.Controls;

namespace PhotoSearch.control
{
    public class RBaseDialog : UserControl
    {
        protected override void OnInitialized(EventArgs e)
        {

        }
    }
}
