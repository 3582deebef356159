using System.Linq;

namespace MSPANotify
{
    using System;
    using System.Windows.Forms;

    public static class MSPACallMacro
    {
        /// <summary>
        /// Closes any open pop-up first, so a new update never stacks on an older one.
        /// Do-not-disturb is tested before any pop-up is shown.
        /// </summary>
        public static void Call()
        {
            
            MSPACallMacro.CloseAllForms();

            // does the notifier have anything to display? macro, custom image, or DND?
            if (!Properties.Settings.Default.dndModeOn && (!Properties.Settings.Default.useCustomMacro && (MSPA.ML.Count > 0)))  // use random generated macros
            {
                // Shows the current head of the list, then either advances or refills the list.
                BGWMacro.RunMacro(MSPA.ML.First());

                // checks to see if the iteration has arrived at the last element and replaces or modifies accordingly
                if (MSPA.ML.First() == MSPA.ML.Last())
                {
                    // generate new list (shuffled) of macros
                    MSPA.ML = GenerateRandomMacros.Generate(new string[]{Properties.Settings.Default.lastMacroDirectory});

                }
                else
                {
                    // moves to next element
                    MSPA.ML.RemoveRange(0, 1);
                }
            }
            // no random macros but custom img and sound defined
            else if (!Properties.Settings.Default.dndModeOn && (Properties.Settings.Default.useCustomMacro))   // will not use DND... uses custom
            {
                // Custom pairings are used only when random pairings are off.
                BGWMacro.RunMacro(new Macro(Properties.Settings.Default.customImg, Properties.Settings.Default.customSnd));
            }
            else if (MSPA.ML.Count <= 0)           // not in DND and no macros to display
            {
                MSPA.log.Debug("No macros to display... using DND update method");
                MSPADnd.Update();
            }
            else
            {
                MSPADnd.Update();                   // default, in DND mode   
            }
        }

        delegate void CloseMethod(Form form);
        /// <summary>
        /// Close must run on the thread that owns the form, so calls from other threads are sent
        /// there through Invoke.
        /// </summary>
        static void CloseForm(Form form)
        {
            if (!form.IsDisposed)
            {
                if (form.InvokeRequired)
                {
                    //Close Form
                    CloseMethod method = new CloseMethod(CloseForm);
                    form.Invoke(method, form);
                }
                else
                {
                    form.Close();
                }

            }
        }

        // use this if your code can land on the thread of the form that needs to be closed
        public static void CloseAllForms()
        {
            // A copy, as a form that closes at once leaves OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // Pop-ups are found by their title text, so a form with any other title is left
                // open.
                if (form.Text == "MacroForm")
                {
                    CloseForm(form);
                }
            }
        }

    }
}
