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
                // A new size is accepted only when it fits in the range Max minus Value.
                if (value <= Max - Value)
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
            // Width is the size's share of the range, times the control width; with a Width of NaN
            // before layout, the result is NaN.
            MoveGrid.Width = Size / (Max - Min) * this.Width;
        }
    }
}
