/*
 * A one-way binding target that tints an ImageView by applying the bound Android Color as its
 * color filter.
 */
using System;
using Android.Widget;
using Color = Android.Graphics.Color;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Selnotor.Client.Android.MvxAddons.BindingTargets
{
    public sealed class MvxImageViewColorFilterBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewColorFilterBinding(ImageView target) : base(target)
        {
        }

        ImageView ImgView => (ImageView)Target;


        public override Type TargetType => typeof(Color);

        protected override void SetValueImpl(object target, object value)
        {
            // Unboxing assumes the value is a Color, and a null value throws. The ?. skips the
            // call when Target is null.
            ImgView?.SetColorFilter((Color)value);
        }
    }
}
