/*
 * Gives the No_CritMod of the selected reservation row, taken from the data cell kept just past
 * the list's last column, or an empty string when nothing valid is selected.
 */
using AvSaisie.Lieur;
using Listes;

namespace GestionVteBis.Reservation;

#nullable disable

internal class GenericLieurFicheR : GenericLieurFiche
{
	public GenericLieurFicheR(BrowseReservation Liste) : base((ListeAvecBouton)Liste)
	{
	}

	public override string _No_Critmod
	{
		get
		{
			if (((BListView)base._Liste).SelectValide())
			{
				// The reservation object sits at index Columns.Count, one past the visible
				// columns; with 4 columns it is data[4].
				return ((DonneeReservation)((BListView)base._Liste).Items[((BListView)base._Liste).Selected].data[((BListView)base._Liste).Columns.Count].donnee).No_CritMod;
			}
			return "";
		}
	}
}
