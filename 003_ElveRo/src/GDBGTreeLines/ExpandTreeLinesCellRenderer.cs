using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;


namespace GDBGTreeLines
{
		internal class ExpandTreeLinesCellRenderer : GridDataBoundRowExpandCellRenderer
		{
			private GridDataBoundGrid dbGrid;
			private ImageList imageList = new ImageList( );
			private Rectangle innerBounds;
			private int offSet = 14;
			private int leftSide = 4;
			private int midPt = 5;
			private int indentLen = 8;
			private int colWidth; // column width depends on depth of levels
			private int centerLine = 9;
			public Color LineColor;

			public ExpandTreeLinesCellRenderer( GridControlBase grid, GridCellModelBase cellModel ) : base( grid, cellModel )
			{
				colWidth = leftSide + offSet + 2;
				dbGrid = grid as GridDataBoundGrid;
				// Clears cached sizes so column 1's width is asked for again through
				// QueryColWidth.
				dbGrid.Model.ResetVolatileData( );
				dbGrid.CellDrawn += new GridDrawCellEventHandler( grid_CellDrawn );
				dbGrid.RowExpanding += new GridRowEventHandler( grid_RowExpanding );
				dbGrid.Model.QueryColWidth += new GridRowColSizeEventHandler( grid_QueryColWidth );
				dbGrid.Model.QueryCoveredRange += new GridQueryCoveredRangeEventHandler( grid_QueryCoveredRange );
				dbGrid.Paint += new PaintEventHandler( grid_Paint );
				dbGrid.ResizingColumns += new GridResizingColumnsEventHandler( grid_ResizingColumns );
				LineColor = Color.Plum;
				imageList.Images.Add( SystemIcons.Warning.ToBitmap( ) );
				imageList.Images.Add( SystemIcons.Application.ToBitmap( ) );
				imageList.Images.Add( SystemIcons.Asterisk.ToBitmap( ) );
				imageList.ImageSize = new Size( 12, 12 );
			}

			protected override Rectangle OnLayout( int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds )
			{
				Rectangle cellBounds = base.OnLayout( rowIndex, colIndex, style, innerBounds, buttonsBounds );
				buttonsBounds[0].X = innerBounds.X + leftSide;
				// Saved so DrawTreeLines and grid_CellDrawn can place lines; DrawTreeLines also
				// uses its Top and Bottom, so it relies on this cell being laid out just before
				// its button is drawn.
				this.innerBounds = innerBounds;	// save for later lines
				// next, determine indent for child rows
				if (rowIndex > dbGrid.Model.Rows.HeaderCount )
				{
					GridBoundRecordState recState = dbGrid.Binder.GetRecordStateAtRowIndex( rowIndex );
					// Each level shifts the button right by 14 pixels, e.g. level 2 moves it 28
					// pixels past the top-level position.
					buttonsBounds[0].X = buttonsBounds[0].X + recState.LevelIndex * ( offSet);
				}
				return cellBounds;
			}

			private void DrawTreeLines( Graphics g, int rowIndex, Rectangle rect)
			{
				// skip header rows
				if (rowIndex > dbGrid.Model.Rows.HeaderCount)
				{
					using ( Pen linepen = new Pen( this.LineColor ) )
					{
						linepen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						// get level data for current record
						GridBoundRecordState recState = dbGrid.Binder.GetRecordStateAtRowIndex( rowIndex );
						// for each level of this record draw lines
						for (int k = 0 ; k <= recState.LevelIndex; k++)
						{
							// Every level k has its own vertical line at a fixed offset, e.g. k =
							// 2 sits 9 + 28 = 37 pixels from the cell's left edge.
							int xCoord = this.innerBounds.Left + this.centerLine + k * offSet;
							if (k < recState.LevelIndex)	// this record is not a top-level record
							{
								if (k < recState.LevelIndex || recState.Position < (recState.Table.Count - 1))
								{		// draw dashed line from top of unit to bottom of row
									GridBoundRecordState parState = recState.Parent;
									// Walk up to the ancestor at level k; if that ancestor is the
									// last in its table, its branch has ended and no vertical line
									// is drawn in this column.
									while (parState != null && parState.LevelIndex > k)
										parState = parState.Parent;
									// if parent is last in the table, then don't draw line
									if (parState != null && parState.Position >= (parState.Table.Count - 1))
										continue;
									g.DrawLine( linepen, xCoord,this.innerBounds.Top, xCoord, this.innerBounds.Bottom);
									continue;
								}
							}
							// Else this record is at a top-level
							// skip drawing first line at top <rowIndex zero Position>
							if (k > 0 || recState.Position > 0)		// draw top line
								g.DrawLine( linepen, xCoord,this.innerBounds.Top, xCoord, rect.Top);
							if (recState.Position < (recState.Table.Count - 1) )	// draw bottom line
								g.DrawLine( linepen, xCoord, rect.Bottom-1, xCoord, this.innerBounds.Bottom);
							//draw horizontal line
							g.DrawLine( linepen, rect.Right-1, rect.Top + midPt, rect.Right + indentLen, rect.Top+ midPt);
							// if expanded draw vertical line down to bottom of expanded detail lines
							if (recState.Expanded)
							{
								// Joins this row to the branch lines drawn in its detail rows
								// below.
								g.DrawLine( linepen, rect.Right+ indentLen, rect.Top + midPt, rect.Right + indentLen, this.innerBounds.Bottom);
							}
							// draw detail icon(s) and Text
							GridStyleInfo cellInfo = dbGrid[rowIndex, 2];
							// Column 2 supplies the caption's vertical placement and size; X is
							// replaced to start just past the tree lines.
							Rectangle cellRect = base.GetCellClientRectangle( rowIndex, 2, cellInfo, false );
							cellRect.X = rect.Right + indentLen +1;
							cellRect.Y = cellRect.Y - 2;
							// The level picks the icon; detail rows in grid_CellDrawn always use
							// index 2.
							int imgIndex = recState.LevelIndex;
							GridStaticCellRenderer.DrawImage( g, this.imageList, imgIndex, cellRect, false );
							cellRect.X = cellRect.X + this.imageList.ImageSize.Width;
							GridStaticCellRenderer.DrawText( g, cellInfo.Text, cellInfo.GdipFont, cellRect, cellInfo, cellInfo.TextColor, false );

						}	// end for all depths
					}
				} // end if not header row
			}	// end DrawTreeLines

			protected override void OnDrawCellButton( GridCellButton button, Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style )
			{
				// if rowIndex == RowCount, and AllowAddNew then return
				if (dbGrid.Binder.AllowAddNew && rowIndex == dbGrid.Model.RowCount)
					return;
				// allow base to draw +/- icon
				base.OnDrawCellButton( button, g, rowIndex, colIndex, bActive, style );
				DrawTreeLines( g, rowIndex, button.Bounds );
			}

			#region Events
			private void grid_CellDrawn( object sender, GridDrawCellEventArgs e )
			{
				// draw joining lines in the detail row, in reverse order from master rows
				if (e.ColIndex != 1)	// column 1 has detail icon and text, nothing to do with others
					return;
				// do not draw lines for header rows
				if (e.RowIndex <= dbGrid.Model.Rows.HeaderCount)
					return;
				// do not draw lines on the add new row
				if (dbGrid.Binder.AllowAddNew && e.RowIndex >= dbGrid.Model.RowCount)
					return;
				// do not draw master lines on a detail record, detail icon has CellValue == -1
				if (e.Style.Text.Length == 0 || Convert.ToInt32( e.Style.CellValue ) == -1)
				{
					GridBoundRecordState recState = dbGrid.Binder.GetRecordStateAtRowIndex( e.RowIndex );
					using ( Pen linepen = new Pen( this.LineColor ) )
					{
						linepen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						Rectangle rectCell = base.GetCellClientRectangle( e.RowIndex, e.ColIndex, e.Style, false );
						// for this record, work back up levels drawing full height lines for all below last visible
						for (int k = 0 ; k <= recState.LevelIndex; k++)
						{
							int xCoord = this.innerBounds.Left + this.centerLine + k * offSet;
							if (k < recState.LevelIndex)
							{
								GridBoundRecordState parState = recState.Parent;
								while (parState != null && parState.LevelIndex > k)
									parState = parState.Parent;
								// if parent is last in the table, then don't draw line
								if (parState != null && parState.Position >= (parState.Table.Count - 1))
									continue;
								e.Graphics.DrawLine( linepen, xCoord,rectCell.Top, xCoord, rectCell.Bottom);
							}
							else
							{
								// Midpoint of the cell, e.g. top 20 and bottom 40 give 30.
								int yCoord = ( rectCell.Top + rectCell.Bottom )/2;
								e.Graphics.DrawLine( linepen, xCoord, rectCell.Top, xCoord, yCoord);	// draw half line up
								// if at last item in group, then do not draw a line going down
								if (recState.Position < (recState.Table.Count - 1) )
									e.Graphics.DrawLine( linepen, xCoord, yCoord, xCoord, rectCell.Bottom);
								// The stub crosses the button bar plus the indent, ending where
								// the icon starts below.
								e.Graphics.DrawLine( linepen, xCoord, yCoord, xCoord + base.Model.ButtonBarSize.Width + indentLen, yCoord);

								// draw detail icon 
								GridStyleInfo cellInfo = dbGrid[e.RowIndex, 2];
								Rectangle cellRect = base.GetCellClientRectangle( e.RowIndex, 2, cellInfo, false );
								cellRect.X = xCoord + base.Model.ButtonBarSize.Width + indentLen+1;
								cellRect.Y = cellRect.Y - 2;
								int imgIndex = 2;	// always use the third image, this level starts detail icon/text cell
								GridStaticCellRenderer.DrawImage( e.Graphics, this.imageList, imgIndex, cellRect, false );
								cellRect.X = cellRect.X + this.imageList.ImageSize.Width;
								GridStaticCellRenderer.DrawText( e.Graphics, cellInfo.Text, cellInfo.GdipFont, cellRect, cellInfo, cellInfo.TextColor, false );

							}
						}

					}
				}
			}

			// If a row expands then we need to be able to see the levels of the nested detail.
			// Therefore, the detail column needs to grow based on the level index of the record.
			private void grid_RowExpanding( object sender, GridRowEventArgs e )
			{
				GridBoundRecordState recState = dbGrid.Binder.GetRecordStateAtRowIndex( e.RowIndex );
				// Width grows with the level of the row being expanded, e.g. level 1 gives 4 +
				// 3*14 + 2 = 48 pixels against the starting 20.
				int nextColumnSize = this.leftSide + (recState.LevelIndex+2) * 14 + 2;
				if (this.colWidth < nextColumnSize)	// need to expand
				{
					this.colWidth = nextColumnSize;
					// Repaints the grid now that column 1 is wider.
					dbGrid.Refresh( );
				}
				// Expansion of row 1 is always cancelled, whatever width change was made above.
				if (e.RowIndex == 1)	// seemed to be messing up	sizing / alignment of the header
					e.Cancel = true;
			}

			private void grid_QueryColWidth( object sender, GridRowColSizeEventArgs e )
			{
				if (e.Index == 1 ) // only interested in column 1, the expand
				{
					// Column 1 always takes the tracked width, which only grows as deeper levels
					// open.
					e.Size = this.colWidth;
					e.Handled = true;
				}
			}

			// Kludge! inits the line fragments on first paint.  Otherwise they sometimes do not 
			//		appear until after first row expand
			private void grid_Paint( object sender, PaintEventArgs e )
			{
				// Unhooking first makes this handler run only once, on the first paint.
				this.dbGrid.Paint -= new PaintEventHandler( this.grid_Paint );
				this.dbGrid.Invalidate( );
			}

			private void grid_QueryCoveredRange( object sender, GridQueryCoveredRangeEventArgs e )
			{
				// redraws 1,2 columns merged on detail rows with message as part of 1 and data under 2
				if (e.RowIndex > dbGrid.Model.Rows.HeaderCount)	// not a header row
					if (e.ColIndex == 1 || e.ColIndex == 2)	// detail/master icon/text or actual data
					{
						// Columns 1 and 2 are covered as one cell, so the caption drawn after the
						// tree lines can extend into column 1.
						e.Range = GridRangeInfo.Cells( e.RowIndex, 1, e.RowIndex, 2 );
						e.Handled = true;	
					}
			}

			private void grid_ResizingColumns( object sender, GridResizingColumnsEventArgs e )
			{
				// Column 1's width is set only by colWidth, so dragging it is refused.
				if ( e.Columns.Left == 1 )	// don't allow user to resize 
					e.Cancel = true;
			}
			#endregion
		}
}
