/*
 * BindToType resolves the stored type name and throws SerializationException for a name that does
 * not resolve or that Allowed rejects; Allowed recurses through array element types and generic
 * arguments.
 */
using System;
using System.Runtime.Serialization;

/// <summary>Lets a save or construction file name only the game's own types, primitives, strings and the generic collections and arrays of them.</summary>
public class savebinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (type == null || !Allowed(type))
        {
            throw new SerializationException("Type not allowed in a save file: " + typeName);
        }
        return type;
    }

    public static bool Allowed(Type _type)
    {
        if (_type.IsArray)
        {
            return Allowed(_type.GetElementType());
        }
        if (_type.IsGenericType)
        {
            // A generic type must come from System.Collections.Generic in the core library, so
            // List<int> passes while a generic type from elsewhere fails even with allowed
            // arguments.
            if (_type.Assembly != typeof(object).Assembly || _type.Namespace != "System.Collections.Generic")
            {
                return false;
            }
            foreach (Type argument in _type.GetGenericArguments())
            {
                if (!Allowed(argument))
                {
                    return false;
                }
            }
            return true;
        }
        // Non-primitive library types such as decimal or DateTime fail here.
        return _type.IsPrimitive || _type == typeof(string) || _type.Assembly == typeof(savebinder).Assembly;
    }
}
