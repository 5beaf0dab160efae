using System.Windows.Controls;

namespace DTDR_Next.Control
{
    /// <summary>
    /// One lane of a broadcast graph: 144 rows of ten minutes each, 00:00 at the top.
    /// The graphs place each entry with Grid.SetRow/SetRowSpan on these rows.
    /// </summary>
    public class GraphBar : Grid
    {
        public GraphBar()
        {
            for (int i = 0; i < 24 * 6; i++)
            {
                RowDefinitions.Add(new RowDefinition());
            }
        }
    }
}
