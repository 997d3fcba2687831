/*
 * Supplies a column header cell whose button area draws a usage bar. The model reserves a 100 by
 * 20 button bar and creates the renderer, which adds one MyCellButton. The button reads a DataRow
 * from the cell style's Tag and paints that row's used and free counts.
 */
namespace ElveRo.PG5.SymbolManager
{
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    using Syncfusion.Windows.Forms.Grid;
    using Syncfusion.Drawing;
    using Syncfusion.Windows.Forms.Grid.Grouping;

    public class MyHeaderCellModel : GridTableColumnHeaderCellModel
    {
        public MyHeaderCellModel(GridModel grid)
            : base(grid)
        {
            this.ButtonBarSize = new Size(100, 20);
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new MyHeaderCellRenderer(control, this);
        }
    }

    public class MyHeaderCellRenderer : GridTableColumnHeaderCellRenderer
    {
        public MyHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            AddButton(new MyCellButton(this));
        }
    }

    public class MyCellButton : GridCellButton
    {
        public MyCellButton(MyHeaderCellRenderer r)
            : base(r)
        {
            Text = "";
        }

        public override void MouseDown(MouseEventArgs e, GridCellHitTestInfo ht)
        {
            base.MouseDown(e, ht);
        }

        public override void DrawButton(Graphics g, Rectangle rect, ButtonState buttonState, GridStyleInfo style)
        {
            // Leaves a 3-pixel margin on every side. With Used 30 and Free 70, a 94-pixel bar gets
            // 94*30/100 = 28 pixels of blue on the left and 66 of white. A negative Free paints
            // the whole bar red, and a zero total gives an all-white bar without dividing.
            rect.Inflate(-3, -3);
            DataRow dr = ((DataRow)style.Tag);
            if (dr != null)
            {
                // Both columns must hold Int32 values, because these unboxing casts fail on any
                // other type.
                int free = (int)dr["Free"];
                int used = (int)dr["Used"];

                if (free < 0)
                    BrushPaint.FillRectangle(g, rect, new BrushInfo(GradientStyle.Horizontal, Color.Red, Color.Red));
                else
                {
                    Rectangle rectUsed = new Rectangle(rect.Location, rect.Size);
                    if (free + used == 0) rectUsed.Width = 0; else rectUsed.Width = rectUsed.Width * used / (free + used);
                    BrushPaint.FillRectangle(g, rectUsed, new BrushInfo(GradientStyle.Horizontal, Color.Blue, Color.RoyalBlue));
                    rect.Width -= rectUsed.Width;
                    rect.X += rectUsed.Width;
                    BrushPaint.FillRectangle(g, rect, new BrushInfo(GradientStyle.Horizontal, Color.White, Color.White));
                }
            }
        }

        protected override void OnClicked(GridCellEventArgs e)
        {
            base.OnClicked(e);
        }
    }
}
