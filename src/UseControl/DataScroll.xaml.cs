using System.Windows.Controls;

namespace DortaVan.UseControl
{
    /// <summary>
    /// DataScroll.xaml 的交互逻辑
    /// </summary>
    public partial class DataScroll : UserControl
    {
        public float Min { get; set; }
        private float _size = 100;
        public float Size 
        { 
            get=> _size;
            set 
            {
                // The check uses the current size, not the incoming value, so a new size is
                // accepted whenever the current one still fits in the range Max minus Value.
                if (_size <= Max - Value)
                {
                    _size = value;
                }
            }
        }
        public float Max { get; set; } = 360;
        public float Value { get; set; } = 0;
        public DataScroll()
        {
            InitializeComponent();
            Move();
        }
        public void Move()
        {
            // Width is the size as a fraction of the range, divided by the control width; with a
            // Width of NaN before layout, the result is NaN.
            MoveGrid.Width = Size / (Max - Min) / (this.Width * 1d);
        }
    }
}
