using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Indbo.UserControls
{
    /// <summary>
    /// Button whose content is a horizontal image followed by text, exposed through plain CLR
    /// properties.
    /// </summary>
    public class ImageButton : Button
    {
        private Image _image;
        private TextBlock _textBlock;

        public ImageButton()
        {
            // Create a StackPanel to hold the Image and TextBlock
            var stackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0)
            };

            // Create the Image element
            _image = new Image
            {
                Margin = new Thickness(0, 0, 5, 0), // Spacing between Image and TextBlock
                VerticalAlignment = VerticalAlignment.Center
            };

            stackPanel.Children.Add(_image);

            // Create the TextBlock element
            _textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center
            };

            stackPanel.Children.Add(_textBlock);

            // Set the StackPanel as the Content of the Button
            Content = stackPanel;
        }

        // Expose the Text property
        public string Text
        {
            // These are CLR properties, not dependency properties, so XAML bindings and styles
            // cannot target them; only direct assignment works.
            get => _textBlock?.Text ?? string.Empty;
            set
            {
                if (_textBlock != null)
                {
                    _textBlock.Text = value;
                }
            }
        }

        // Expose the Image property
        public ImageSource Image
        {
            get => _image?.Source;
            set
            {
                if (_image != null)
                {
                    _image.Source = value;
                }
            }
        }

        // Expose the ImageWidth property
        public double ImageWidth
        {
            // An unset width returns NaN, which WPF treats as auto size.
            get => _image?.Width ?? double.NaN;
            set
            {
                if (_image != null)
                {
                    _image.Width = value;
                }
            }
        }

        // Expose the ImageHeight property
        public double ImageHeight
        {
            get => _image?.Height ?? double.NaN;
            set
            {
                if (_image != null)
                {
                    _image.Height = value;
                }
            }
        }
    }

}
