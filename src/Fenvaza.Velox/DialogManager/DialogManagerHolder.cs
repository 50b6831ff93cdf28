namespace Fenvaza.Velox.DialogManager
{
    /// <summary>
    /// Class <see cref="DialogManagerHolder"/> provides static access to an instance of <see cref="IDialogManager"/>
    /// </summary>
    public static class DialogManagerHolder
    {
        /// <summary>
        /// Field that holds the <see cref="IDialogManager"/>
        /// </summary>
        private static IDialogManager dialogManager;

        /// <summary>
        /// Gets the static <see cref="IDialogManager"/> instance
        /// </summary>
        public static IDialogManager Current
        {
            get
            {
                // A default DialogManager is created on the first read when none has been
                // injected.
                if (dialogManager == null)
                {
                    dialogManager = new DialogManager();
                }
                return dialogManager;
            }
        }

        /// <summary>
        /// Sets the <see cref="Current"/> dialog manager.
        /// </summary>
        /// <param name="injectedDialogManager">The <see cref="IDialogManager"/> instance to inject.</param>
        public static void SetDialogManager(IDialogManager injectedDialogManager)
        {
            // Injecting null makes the next read of Current create a new default DialogManager.
            dialogManager = injectedDialogManager;
        }
    }
}
