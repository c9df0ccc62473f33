using System.Collections.Generic;
using Listes;
using RepCommon;
using ralrifen_Clients;

namespace Clients.Carte
{
    /// <summary>
    /// The gift selectors of a card type (articles of the filter, kind, value); created, modified and
    /// deleted through the form of TypeFormSaisie (ParamFiltre).
    /// </summary>
    public class BrowseSelecteur : AvBrowse
    {
        public BrowseSelecteur()
        {
            Columns.AddRange(new[]
            {
                new BColumnHeader { Text = LoadResources.LoadPack.Translate("Articles"), Width = 190 },
                new BColumnHeader { Text = LoadResources.LoadPack.Translate("Type"), Width = 100, procStyle = ProcedureFormatage.CEnum<TypeSelecteur>.PEnum },
                new BColumnHeader { Text = LoadResources.LoadPack.Translate("Valeur"), Width = 70, FormatChamp = ColumnCasing.NumPositive, ColAlign = System.Drawing.ContentAlignment.MiddleRight }
            });
        }

        public List<MetierTypeCarteClient.Selecteur> Liste { get; set; } = new List<MetierTypeCarteClient.Selecteur>();

        public override void GeneListeNonThread()
        {
            Items.Clear();
            foreach (var sel in Liste)
                Items.Add(new BListViewItem(new object[] { ExtractionWindow.FiltreEdition.Description(sel.ParamSelecteur), sel.Type, sel.Donnee }) { Tag = sel });
        }
    }
}
