/*
 * An empty internal marker attribute with no members or usage restrictions.
 */
using System;

namespace PropertyChanged
{
	internal sealed class DoNotNotifyAttribute : Attribute
	{
	}
}
