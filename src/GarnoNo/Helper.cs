namespace GarnoNo
{
	using System.Globalization;
	using UnityEngine;

	public static class Helper
	{
		private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

		/// <summary>
		/// Interpolates without overflow: the step is taken on the difference, not on the sum.
		/// </summary>
		public static ulong Lerp( ulong from, ulong to, float t )
		{
			t = Mathf.Clamp01( t );
			return to >= from
				? from + (ulong)((decimal)(to - from) * (decimal)t)
				: from - (ulong)((decimal)(from - to) * (decimal)t);
		}

		/// <summary>
		/// Short form past a thousand: 1500 gives "1.5K".
		/// </summary>
		public static string AbbrivateNum( this ulong num )
		{
			int index = 0;
			decimal value = num;
			while (value >= 1000 && index < suffixes.Length - 1)
			{
				value /= 1000;
				index++;
			}
			return (index == 0 ? value : decimal.Floor( value * 10 ) / 10).ToString( "0.#", CultureInfo.InvariantCulture ) + suffixes[index];
		}

		public static Color ChangeAlpha( this Color color, float alpha )
		{
			return new Color( color.r, color.g, color.b, alpha );
		}

		public static Vector2 xy( this Vector3 v )
		{
			return new Vector2( v.x, v.y );
		}

		public static Vector3 xy0( this Vector2 v )
		{
			return new Vector3( v.x, v.y, 0 );
		}
	}
}
