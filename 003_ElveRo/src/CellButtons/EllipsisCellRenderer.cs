namespace CellButtons
{
    using System.Drawing;
    using System.Windows.Forms;
    using ElveRo.PG5.SymbolDB;
    using Syncfusion.Windows.Forms.Grid;

    /// <summary>
    /// class to work with cells containning ellipsis button
    /// </summary>
    internal class EllipsisCellRenderer : GridTextBoxCellRenderer
    {
        /// <summary>
        /// ExpressionObject containing the text to be set in the editor
        /// </summary>
        private ExpressionObject theObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="EllipsisCellRenderer"/> class.
        /// Constructs the Renderer by calling the constructor of the base class and adding the button to the cell
        /// </summary>
        /// <param name="grid">The Grid</param>
        /// <param name="cellModel">The cell model</param>
        public EllipsisCellRenderer(GridControlBase grid, GridTextBoxCellModel cellModel)
            : base(grid, cellModel)
        {
            // Add an button to the cell
            this.AddButton(new EllipsisCellButton(this));
        }

        /// <summary>
        /// Method to set the default settings for the cell
        /// </summary>
        /// <param name="e">Provides the styleinfo structure to use for rendering.</param>
        public override void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
        {
            // Clickable is always set here, so EllipsisCellButton never paints these buttons as
            // disabled.
            e.Style.Clickable = true;
            e.Style.TextAlign = GridTextAlign.Left;
            e.Style.VerticalAlignment = GridVerticalAlignment.Middle;
            e.Style.WrapText = false;
        }

        /// <summary>
        /// Changes the layout of the cell to accomodate the button
        /// </summary>
        /// <param name="rowIndex">The index of the row</param>
        /// <param name="colIndex">The index of the column</param>
        /// <param name="style">Details of the cell</param>
        /// <param name="innerBounds">The cell boundaries</param>
        /// <param name="buttonsBounds">The boundaries of the button</param>
        /// <returns>The new layout for the digits in the cell</returns>
        protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
        {
            // The button is a 20-pixel strip at the right edge. This matches the model's 20x20
            // button bar and the 20 pixels it adds to the preferred width.
            Rectangle buttonBounds = Rectangle.FromLTRB(innerBounds.Right - 20, innerBounds.Top, innerBounds.Right, innerBounds.Bottom);
            buttonsBounds[0] = GridUtil.CenterInRect(buttonBounds, new Size(20, 20));

            if (style.ShowButtons != GridShowButtons.Hide)
            {
                // The text area is narrowed so the text does not run under the button.
                innerBounds.Width -= 20;
            }
            else
            {
                // A hidden button gets empty bounds, so it has no area to draw or click.
                buttonsBounds[0].Size = new Size(0, 0);
            }

            return innerBounds;
        }

        /// <summary>
        /// Method to initialize the cell and the celldata
        /// </summary>
        /// <param name="rowIndex">The index of the row</param>
        /// <param name="colIndex">The index of the column</param>
        protected override void OnInitialize(int rowIndex, int colIndex)
        {
            // This is null when the cell value is not an ExpressionObject, such as a plain string.
            // OnSaveChanges then creates a new one.
            this.theObject = this.Grid.Model[rowIndex, colIndex].CellValue as ExpressionObject;
            base.OnInitialize(rowIndex, colIndex);

            // Set after the base initialisation so the editor shows the cell's formatted text.
            this.ControlText = this.Grid.Model[rowIndex, colIndex].Text;
        }

        /// <summary>
        /// Method to set the data to the cells if the text is changed by user
        /// </summary>
        /// <returns>True if completed</returns>
        protected override bool OnSaveChanges()
        {
            if (this.theObject == null)
            {
                this.theObject = new ExpressionObject(this.ControlText);
            }
            else
            {
                // theObject can be the instance held in the cell, so setting Val changes that
                // instance too.
                this.theObject.Val = this.ControlText;
            }

            //// Reset the cell value to the TypeSafeEdit only if the
            //// cell's value type is a string
            if (this.Grid.Model[this.RowIndex, this.ColIndex].CellValueType == null ||
                this.Grid.Model[this.RowIndex, this.ColIndex].CellValueType == typeof(string) ||
                this.Grid.Model[this.RowIndex, this.ColIndex].CellValueType == typeof(ExpressionObject))
            {
                // Only cells typed as null, string or ExpressionObject get the new value. Cells of
                // other value types keep their old value.
                this.Grid.Model[this.RowIndex, this.ColIndex].CellValue = new ExpressionObject(this.ControlText);
            }

            // Success is reported even when the value was not written back.
            return true;
        }
    }
}
