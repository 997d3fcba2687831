using System;
using Syncfusion.Windows.Forms.Grid;
using System.Windows.Forms;
using System.Drawing;

namespace ElveRo.PG5.Grid {
/// <summary>
/// Standard data-bound tree cell model that only swaps in the renderer below.
/// </summary>
public class TreeCellModel : GridDataBoundTreeCellModel
{
    // Constructor
    public TreeCellModel(GridModel grid)
        : base(grid)
    {
    }
    // Create displayable cell renderer class
    public override GridCellRendererBase CreateRenderer(GridControlBase control)
    {
        return new GridTreeCellRenderer(control, this);
    }
}

class GridTreeCellRenderer : GridDataBoundTreeCellRenderer
{
    public GridTreeCellRenderer(GridControlBase grid, GridCellModelBase model)
        : base(grid, model)
    {
    }
    // Draw cell content
    protected override void OnDraw(Graphics g, Rectangle clientRectangle,
     int rowIndex, int colIndex, GridStyleInfo style)
    {
        Rectangle rect = new Rectangle();
        rect = GetButton(0).Bounds;
        // The image goes 20 px right of the expand button, inside the same column.
        rect.X += 20;
        // style.Tag must hold an ImageList or null. Any other type throws on this cast.
        ImageList images = (ImageList)style.Tag; // WORKAROUND right now we pass the ImageList in the Tag property of the GridCellStyle! (not nice!)

        // Rightmost left edge at which the image still fits. For example, X 100, Width 80 and 16
        // px images give 164.
        int maxX = clientRectangle.X + clientRectangle.Width - (images != null ? images.ImageSize.Width : 0);
        int indent = 0;

        if (images != null && style.ImageIndex > -1 && style.ImageIndex < images.Images.Count)
        {
            // image
            if (rect.X < maxX) 
            { // we need to add 20 as the button is at the left edge of the current column,
                // and the image should be added to that column when there is enough space!
                GridStaticCellRenderer.DrawImage(g, images, style.ImageIndex, rect, false);
            }
            // The text is indented even when the image was skipped for lack of room.
            indent = images.ImageSize.Width;
        }

        // move text rect
        clientRectangle.X += indent;
        // Clamped so the text never starts past maxX.
        if (clientRectangle.X > maxX) clientRectangle.X = maxX;
        clientRectangle.Width -= indent;

        // call base renderer
        base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
    }
}
}
