namespace CellButtons
{
    using System.Drawing;
    using System.Windows.Forms;
    using ElveRo.PG5.SymbolDB;
    using Syncfusion.Windows.Forms.Grid;

    /// <summary>
    /// Button which is part of the cell.
    /// </summary>
    internal class EllipsisCellButton : GridCellButton
    {
        /// <summary>
        /// Painter for the button icons.
        /// </summary>
        private static GridIconPaint iconPainter;

        /// <summary>
        /// Initializes static members of the <see cref="EllipsisCellButton"/> class.
        /// defines the path to the icons.
        /// </summary>
        static EllipsisCellButton()
        {
            // Icon file names used in Draw are looked up under this prefix in this assembly. The
            // painter is static, so all buttons share it.
            string ns = "ElveRo.PG5.SymbolManager.";
            iconPainter = new GridIconPaint(ns, typeof(EllipsisCellButton).Assembly);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EllipsisCellButton"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public EllipsisCellButton(GridTextBoxCellRenderer control)
            : base(control)
        {
        }

        /// <summary>
        /// Overrides the paint method to have the right icon
        /// for hte button
        /// </summary>
        /// <param name="g">The graphics</param>
        /// <param name="rowIndex">The index of the row</param>
        /// <param name="colIndex">The index of the colums</param>
        /// <param name="bActive">Flag if cell is active</param>
        /// <param name="style">Styleinfo of the cell</param>
        public override void Draw(System.Drawing.Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            // Let base class paint first.
            base.Draw(g, rowIndex, colIndex, bActive, style);

            // With the button hidden, only the base drawing is done.
            if (style.ShowButtons != GridShowButtons.Hide)
            {
                bool hovering = this.IsHovering(rowIndex, colIndex); // tracks the mouse
                bool mouseDown = this.IsMouseDown(rowIndex, colIndex);
                bool disabled = !style.Clickable;

                // not pushed down
                ButtonState bs = ButtonState.Normal;
                // A disabled button is drawn flat and inactive. An enabled one is drawn flat until
                // it is hovered or pressed, so its border appears only under the mouse.
                if (disabled)
                {
                    bs |= ButtonState.Flat | ButtonState.Inactive;
                }
                else
                {
                    if (!hovering && !mouseDown)
                    {
                        bs |= ButtonState.Flat;
                    }
                }

                // paint it depressed if down.
                Point iconOffset = Point.Empty;
                if (mouseDown)
                {
                    // While pressed, the icon moves one pixel right and down so the button looks
                    // sunk.
                    iconOffset = new Point(1, 1);
                    bs |= ButtonState.Pushed;
                }

                this.DrawButton(g, this.Bounds, bs, style);

                // This icon is used when Tag is null or holds a mode not listed below.
                string icon = "Browse.bmp";

                // check the kind of list the symbol builder opens and load
                // the respective icon for the button
                if (style.Tag != null)
                {
                    // Tag must unbox to int. A value of any other type throws InvalidCastException
                    // during painting.
                    if ((int)style.Tag == (int)ButtonDialogMode.Symbols)
                    {
                        icon = "BrowseDef.bmp";
                    }
                    else if ((int)style.Tag == (int)ButtonDialogMode.CftGet)
                    {
                        icon = "buttonget.bmp";
                    }
                    else if ((int)style.Tag == (int)ButtonDialogMode.CftSet)
                    {
                        icon = "buttonset.bmp";
                    }
                    else if ((int)style.Tag == (int)ButtonDialogMode.ListLeft)
                    {
                        icon = "buttonleft.bmp";
                    }
                    else if ((int)style.Tag == (int)ButtonDialogMode.ListRight)
                    {
                        icon = "buttonright.bmp";
                    }
                }

                iconPainter.PaintIcon(g, this.Bounds, iconOffset, icon, Color.Blue);
            }
        }
    }
}
