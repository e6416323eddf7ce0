/*
 * Nulls an object's public instance reference fields by reflection, unless the static enabled
 * switch is off.
 */
using System.Reflection;

public class MRelease
{
	public static bool enabled = true;

	public static void ClearAllObjectPoint(object obj)
	{
		if(enabled == false)
			return;

		// Walks the type and each base type in turn; GetFields() without flags returns only public
		// fields.
		for(System.Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			foreach(FieldInfo fi in type.GetFields())
			{
				// Memory indicator, force value to be null
				if(!fi.IsStatic && fi.FieldType.IsSubclassOf(typeof(object)))
					fi.SetValue(obj, null);
			}
		}
	}
}
