/*
 * Checks whether a given configuration matches the one currently chosen in the configs combo box.
 */
using RalleTro.Tools;
using System.Windows;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {

        #region Methods

        /// <summary>
        /// Upper-casing both names makes the match ignore case; a Custom_Config must be selected,
        /// since otherwise the cast yields null.
        /// </summary>
        private bool IsSelectedConfig(Custom_Config config) =>
            config.Name.ToUpper() == (cmbConfigs.SelectedItem as Custom_Config).Name.ToUpper();

        #endregion
    }
}
