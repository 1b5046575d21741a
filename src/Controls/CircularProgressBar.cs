namespace Windows10Privacy.Controls;

using System;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// A circular progress: an arc from the top, clockwise, over Percentage (0 to 100) of the circle.
/// </summary>
public class CircularProgressBar : FrameworkElement {
    private double percentage;

    public double Percentage {
        get => this.percentage;
        set {
            this.percentage = value;
            this.InvalidateVisual();
        }
    }

    protected override void OnRender(DrawingContext drawingContext) {
        // An arc can't end where it starts, so a full circle stops just short of it; no arc for
        // 0 or NaN (the score when no feature applies).
        double angle = Math.Min(this.Percentage, 99.99) / 100 * 2 * Math.PI;
        if (!(angle > 0)) {
            return;
        }

        double radius = Math.Min(this.ActualWidth, this.ActualHeight) / 2 - 6;
        Point center = new(this.ActualWidth / 2, this.ActualHeight / 2);
        StreamGeometry arc = new();
        using (StreamGeometryContext context = arc.Open()) {
            context.BeginFigure(new Point(center.X, center.Y - radius), false, false);
            context.ArcTo(new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle)), new Size(radius, radius), 0, angle > Math.PI, SweepDirection.Clockwise, true, false);
        }
        drawingContext.DrawGeometry(null, new Pen(Brushes.SeaGreen, 10), arc);
    }
}
