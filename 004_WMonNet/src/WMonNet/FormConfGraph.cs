/*
 * Loads the saved chart settings into the dialog, lets the user pick up to eight variables with a
 * scale factor each, and writes them back when OK is pressed. The constructor fills every grouped
 * combo box from the same variable list and sets each numeric box from the stored scale, and the
 * polling interval is bound straight to its setting. On OK, each selection becomes a variable id,
 * with -1 when nothing is chosen, and each scale becomes a float before the settings are saved and
 * the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WMonNet;

namespace WMonNet
{
    public partial class FormConfGraph : Form
    {
        /// <summary>
        /// Variable list shared by every initComboBox call; filtering and sorting work on it but
        /// never change it.
        /// </summary>
        private IList<PcProtLibrary.GesVar> infoList;

        public FormConfGraph(IList<PcProtLibrary.GesVar> vList)
        {
            // Stored before the combo boxes are filled, since initComboBox reads this field.
            infoList = vList;

            InitializeComponent();

            // The check box shows the opposite of isChartTrace; buttonOk_Click inverts it back the
            // same way.
            checkBox1.Checked = !Properties.Settings.Default.isChartTrace;

            initComboBox(comboBox1, Properties.Settings.Default.idVar1);
            // NumericUpDown throws if the value is outside its range, which the designer sets to 0
            // to 10000 with two decimals, so the stored scale must lie in that range.
            numericUpDown1.Value = (decimal)Properties.Settings.Default.scaleVar1;

            initComboBox(comboBox2, Properties.Settings.Default.idVar2);
            numericUpDown2.Value = (decimal)Properties.Settings.Default.scaleVar2;

            initComboBox(comboBox3, Properties.Settings.Default.idVar3);
            numericUpDown3.Value = (decimal)Properties.Settings.Default.scaleVar3;

            initComboBox(comboBox4, Properties.Settings.Default.idVar4);
            numericUpDown4.Value = (decimal)Properties.Settings.Default.scaleVar4;

            initComboBox(comboBox5, Properties.Settings.Default.idVar5);
            numericUpDown5.Value = (decimal)Properties.Settings.Default.scaleVar5;

            initComboBox(comboBox6, Properties.Settings.Default.idVar6);
            numericUpDown6.Value = (decimal)Properties.Settings.Default.scaleVar6;

            initComboBox(comboBox7, Properties.Settings.Default.idVar7);
            numericUpDown7.Value = (decimal)Properties.Settings.Default.scaleVar7;

            initComboBox(comboBox8, Properties.Settings.Default.idVar8);
            numericUpDown8.Value = (decimal)Properties.Settings.Default.scaleVar8;

            // With OnPropertyChanged the setting follows the control as soon as its value changes,
            // but it only reaches disk through the Save call on OK.
            pollingInterval.DataBindings.Add("Value", Properties.Settings.Default, "PollingInterval",
                false, DataSourceUpdateMode.OnPropertyChanged);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {

            // Maps each selection to a variable id; an empty selection gives -1.
            int idVar1 = getIdVarFromComboBox(comboBox1);
            int idVar2 = getIdVarFromComboBox(comboBox2);
            int idVar3 = getIdVarFromComboBox(comboBox3);
            int idVar4 = getIdVarFromComboBox(comboBox4);
            int idVar5 = getIdVarFromComboBox(comboBox5);
            int idVar6 = getIdVarFromComboBox(comboBox6);
            int idVar7 = getIdVarFromComboBox(comboBox7);
            int idVar8 = getIdVarFromComboBox(comboBox8);


            var scaleVar1 = numericUpDown1.Value;
            var scaleVar2 = numericUpDown2.Value;
            var scaleVar3 = numericUpDown3.Value;
            var scaleVar4 = numericUpDown4.Value;
            var scaleVar5 = numericUpDown5.Value;
            var scaleVar6 = numericUpDown6.Value;
            var scaleVar7 = numericUpDown7.Value;
            var scaleVar8 = numericUpDown8.Value;


            Properties.Settings.Default.isChartTrace = !checkBox1.Checked;

            Properties.Settings.Default.idVar1 = idVar1;
            Properties.Settings.Default.idVar2 = idVar2;
            Properties.Settings.Default.idVar3 = idVar3;
            Properties.Settings.Default.idVar4 = idVar4;
            Properties.Settings.Default.idVar5 = idVar5;
            Properties.Settings.Default.idVar6 = idVar6;
            Properties.Settings.Default.idVar7 = idVar7;
            Properties.Settings.Default.idVar8 = idVar8;

            // Decimal to float keeps the two-decimal scale, for example 1.25 stays 1.25.
            Properties.Settings.Default.scaleVar1 = (float)scaleVar1;
            Properties.Settings.Default.scaleVar2 = (float)scaleVar2;
            Properties.Settings.Default.scaleVar3 = (float)scaleVar3;
            Properties.Settings.Default.scaleVar4 = (float)scaleVar4;
            Properties.Settings.Default.scaleVar5 = (float)scaleVar5;
            Properties.Settings.Default.scaleVar6 = (float)scaleVar6;
            Properties.Settings.Default.scaleVar7 = (float)scaleVar7;
            Properties.Settings.Default.scaleVar8 = (float)scaleVar8;
            // Persists the settings, including values pushed in earlier by the data bindings.
            Properties.Settings.Default.Save();
            Close();
        }

        private void initComboBox(GroupedComboBox cb, int idVar)
        {
            // Member names are set before DataSource so the list binds with these names.
            cb.ValueMember = "Value";
            cb.DisplayMember = "IdVarDescriptor";
            cb.GroupMember = "Group";
            // Only visible variables are listed, grouped by Group and then ordered by idVar within
            // each group.
            cb.DataSource = new BindingSource(
                infoList
                .Where(i => i.Visible)
                .OrderBy(i => i.Group)
                .ThenBy(i => i.idVar)
                .ToList(),
                String.Empty
            );
            // Searches the full list, not just the visible ones; with no match, FirstOrDefault
            // gives null.
            cb.SelectedItem = infoList.FirstOrDefault(i => i.idVar == idVar);
        }

        private int getIdVarFromComboBox(ComboBox cb)
        {
            // se non è stato selezionato nulla restituisco -1
            var idVar = -1;
            // The cast below relies on every item being a GesVar, as initComboBox binds.
            if (cb.SelectedIndex != -1)
                // prelevo l'id della variabile dall'elemento selezionato
                idVar = ((PcProtLibrary.GesVar)cb.SelectedItem).idVar;
            return idVar;
        }
    }
}
