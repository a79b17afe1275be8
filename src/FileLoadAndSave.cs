/*
 * Writes any serializable object to a .gd file under Application.persistentDataPath with
 * BinaryFormatter and reads it back; the two sides share only the path built from the file name.
 * Reading goes through SaveDataBinder, which checks every type named in the file before it is
 * created. A save holding anything outside the allowed set fails with a SerializationException
 * instead of loading.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;



public static class FileLoadAndSave
{
    public static void SaveFile(object saveFile, string fileName)
    {
        //Préparation à écrire le fichier
        BinaryFormatter formatter = new BinaryFormatter();
    
        // File.Create replaces any existing file, so each save overwrites the whole previous one.
        FileStream saveFileStream = File.Create(Application.persistentDataPath + "/" + fileName + ".gd");
        
        formatter.Serialize(saveFileStream,saveFile);
        
        saveFileStream.Close();
        
    }
    
    /// <summary>
    /// Returns null only when the file is missing; the caller must cast the result and check its
    /// type.
    /// </summary>
    public static object LoadFile(string fileName)
    {
        if(File.Exists(Application.persistentDataPath + "/" + fileName + ".gd"))
        {
            //Chargement du fichier
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();

            FileStream saveFileStream = File.Open(Application.persistentDataPath + "/" + fileName + ".gd",FileMode.Open);

            object saveFile;
            try
            {
                saveFile = formatter.Deserialize(saveFileStream);
            }
            finally
            {
                saveFileStream.Close();
            }

            return saveFile;
        }

        //Ce fichier n'existe pas
        Debug.LogWarning("File " + fileName + " does not exist");
        return  null;
    }

    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // An unknown type name resolves to null here and is rejected just like a disallowed
            // one.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type not allowed in save file: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Checks array element types and generic arguments first, then the outer type.
        /// Dictionary&lt;string, int&gt; passes because string and int are allowed and Dictionary`2
        /// is in System.Collections.Generic. Types from this game's assembly pass, while other
        /// engine types such as UnityEngine.Color do not, so a save must not hold them directly.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }

            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
                type = type.GetGenericTypeDefinition();
            }

            if (type.Assembly == typeof(FileLoadAndSave).Assembly)
            {
                return true;
            }

            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }

            return type.Namespace == "System.Collections.Generic";
        }
    }
}
