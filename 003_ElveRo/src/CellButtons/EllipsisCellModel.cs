namespace CellButtons
{
    using System.Drawing;
    using System.Runtime.Serialization;
    using System.Windows.Forms;
    using Syncfusion.Windows.Forms.Grid;

    /// <summary>
    /// Model for the cell with the ellipsis button
    /// </summary>
    internal class EllipsisCellModel : GridTextBoxCellModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EllipsisCellModel"/> class during deserialization
        /// </summary>
        /// <param name="info">The SerializationInfo</param>
        /// <param name="context">The StreamingContext</param>
        protected EllipsisCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // From base class
            this.ButtonBarSize = new Size(20, 20);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EllipsisCellModel"/> class.
        /// </summary>
        /// <param name="grid">The gridmodel</param>
        public EllipsisCellModel(GridModel grid)
            : base(grid)
        {
        }

        /// <summary>
        /// Force use of own renderer
        /// </summary>
        /// <param name="control">The cell control</param>
        /// <returns>Renderer for this cell</returns>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            // Instructs the Grid to use the custom renderer for EllipsisCellModel cells
            return new EllipsisCellRenderer(control, this);
        }

        /// <summary>
        /// Override method to set the minimum size of the cell
        /// </summary>
        /// <param name="g">The graphics</param>
        /// <param name="rowIndex">The index of the row</param>
        /// <param name="colIndex">The index of the colums</param>
        /// <param name="style">Styleinfo of the cell</param>
        /// <param name="GridQueryBounds">Boundaries</param>
        /// <returns>Size</returns>
        protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds GridQueryBounds)
        {
            // From base class
            Size size = base.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, GridQueryBounds);

            // Increase width so that content does not overlap with button
            return new Size(size.Width + 20, size.Height);
        }
    }
}
