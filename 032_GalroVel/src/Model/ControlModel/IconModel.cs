/*
 * An icon cell model for a list row, handing the row index, navigator and view models to its base
 * with width index 0.
 */
using System.Reflection;
using GalroVel.ViewModel;

namespace GalroVel.Model.ControlModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class IconModel : ControlBaseModel
    {
        public IconModel(DlgIcon dlgIcon, int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex: rowIndex, widthIndex: 0, listViewNavigator: listViewNavigator, viewModels: bGTViewModels)
        {

        }
    }
}
