using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Selnotor.Client.Android.MvxAddons.Views
{
    /// <summary>
    /// This Java name must match the tag used in layout XML.
    /// </summary>
    [Register("selnotor.client.android.mvxAddons.views.SelnotorGridView")]
    public class SelnotorGridView : MvxGridView
    {
        public SelnotorGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SelnotorGridView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs, adapter)
        {
        }

        public SelnotorGridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            //As the Grid View is being childed by a scrollview we want it to calculate its height based on the LinearLayout parent's height
            //This is achieved by setting the height of the Measured Spec to MeasureSpecMode.AtMost of the Height of the ScrollView
            int heightSpec = (this.LayoutParameters.Height == ViewGroup.LayoutParams.WrapContent)
                               ? MeasureSpec.MakeMeasureSpec(Int32.MaxValue >> 2, MeasureSpecMode.AtMost)
                               : heightMeasureSpec;
            base.OnMeasure(widthMeasureSpec, heightSpec);
        }

    }
}
