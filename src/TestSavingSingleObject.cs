/*
 * Generates C# source text for a save class. Lookup reflects over the fields of the type named by
 * className and keeps any per-field settings already stored in fields, matched by name. Each
 * SaveFieldHelper turns its field's settings into snippets for declaring, saving and loading that
 * field, with placeholders filled from the field's own type. GetWholeEverything puts those
 * snippets and the class-level names into the saveTemplate text and returns the result as one
 * string. classType decides how the generated code creates an instance and whether the object's
 * name is carried along.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestSavingSingleObject : ScriptableObject {

    public SaveFieldHelper[] fields;
    public TextAsset saveTemplate;
    public string className;
    public string classType;
    [TextArea]
    public string supplementalDeclarations;

    public void Lookup (bool getPrivateFields){
        // Type.GetType returns null for a name it cannot resolve, and GetFields would then throw;
        // nested types come in the "Outer+Inner" form that later steps turn into "Outer.Inner".
        var fieldInfos = Type.GetType(className).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

        // When private fields are wanted, the query is run again with NonPublic added, and its
        // result replaces the public-only list.
        if (getPrivateFields){
            fieldInfos = Type.GetType(className).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        }

        var newFields = new SaveFieldHelper[fieldInfos.Length];

        // Settings carry over by field name: an existing helper is reused and a new field gets a
        // default helper with doSave false. Because fields is replaced as a whole, helpers for
        // fields the type no longer has are dropped.
        for (int i = 0; i < fieldInfos.Length; i++) {
            var fieldName = fieldInfos[i].Name;
            newFields[i] = GetField(fieldName);
            if (newFields[i] == null){
                newFields[i] = new SaveFieldHelper().Auto(fieldInfos[i]);
            }
        }

        fields = newFields;
    }

    /// <summary>
    /// Linear search that returns the first helper with a matching name, or null if there is none.
    /// </summary>
    public SaveFieldHelper GetField(string name){
        for (int i = 0; i < fields.Length; i++) {
            if (fields[i].fieldName == name){
                return fields[i];
            }
        }
        return null;

    }


    /// <summary>
    /// Concatenates the save line of every field marked doSave; for classType "scriptableObject"
    /// the object's name is copied as well.
    /// </summary>
    public string CreateSave(){
        string str = "";

        foreach(var field in fields){
            if (field.doSave){
                str += field.Replace(field.GetSave());
            }
        }
        if (classType == "scriptableObject"){
            str += "name = src.name;\n";
        }
        return str;
    }

    /// <summary>
    /// Only "mono", "scriptableObject" and the empty string produce code; any other classType
    /// yields an empty snippet. For example, className "Outer+Inner" gives "new Outer.Inner();".
    /// </summary>
    public string CreateCreate(){
        string src = "";

        if (classType == "mono"){
            src = "new GameObject().AddComponent<LOADEDTYPE>();";
        }
        if (classType == "scriptableObject"){
            src = "ScriptableObject.CreateInstance<LOADEDTYPE>();" + "\n" + "dest.name = name;";
        }

        if (classType == ""){
            src = "new LOADEDTYPE();";
        }

        return src.Replace("LOADEDTYPE",className.Replace("+","."));
    }

    

    /// <summary>
    /// Mirrors CreateSave in the same field order, with each line copying from the save object into
    /// dest.
    /// </summary>
    public string CreateLoad(){
        string str = "";

        foreach(var field in fields){
            if (field.doSave){
                str += field.Replace(field.GetLoad());
            }
        }
        if (classType == "scriptableObject"){
            str += "dest.name = name;\n";
        }
        return str;
    }

    /// <summary>
    /// supplementalDeclarations is pasted verbatim first, then one public field for each saved
    /// field, typed with its saved form from GetSavedTypeString.
    /// </summary>
    public string CreateDeclarations(){
        string str = "";

        str += supplementalDeclarations;
        str += "\n";
        foreach(var field in fields){
            if (field.doSave){
            str += field.Replace("public FIELDTYPE FIELDNAME;\n");
            }
        }

        if (classType == "scriptableObject"){
            str += "public string name;\n";
        }

        return str;
    }

    public string GetWholeEverything(){

    string src = saveTemplate.text;
    // For className "Battle+Move" these are "listOfBattleMove", "Battle.Move" and
    // "BattleMove_Save".
    var objsListName = "listOf" + className.Replace("+","").Replace(".","");
    var loadType = className.Replace("+",".");
    var saveType = className.Replace("+","").Replace(".","") + "_Save";

    var declare = CreateDeclarations();
    var save = CreateSave();
    var load = CreateLoad();
    var create = CreateCreate();

    // LOADEDTYPE and SAVEDTYPE are replaced before the snippets go in, so those tokens are only
    // filled from the template itself; the inserted snippets had theirs filled per field already.
    src = src
    .Replace("LOADEDTYPE",loadType)
    .Replace("SAVEDTYPE",saveType)
    .Replace("*DECLARE*",declare)
    .Replace("*SAVE*",save)
    .Replace("*LOAD*",load)
    .Replace("LISTNAME",objsListName)
    .Replace("*CREATEOBJECT*",create);

    return src;
    }

    

/// <summary>
/// Settings for one reflected field: holderType says whether it is a single value, a List or an
/// array, and saveType says how each element is stored, either copied as is, as a string reference,
/// as an int for a saved object, or as an enum cast to int.
/// </summary>
[Serializable]  
public class SaveFieldHelper{

public string fieldName;
public string type;
public bool doSave;

public bool decided;
public HolderType holderType;
public SaveType saveType;


/// <summary>
/// Takes the name and type text from reflection and leaves the field unsaved; holderType and
/// saveType stay at their first values, single and value.
/// </summary>
public SaveFieldHelper Auto(System.Reflection.FieldInfo f){
    fieldName = f.Name;
    type = f.FieldType.ToString();
    doSave = false;

    return this;
}

public enum HolderType {single, list, array}
public enum SaveType {value, saveReference, saveObject, enumInt}


/// <summary>
/// Gives the field's type inside the save class. For example, a List of an enum with enumInt
/// becomes "int[]", and a List&lt;Game.Item&gt; with value becomes "Game.Item[]"; any pair matched
/// by none of these checks falls back to the raw type text.
/// </summary>
public string GetSavedTypeString(){

    if (holderType == HolderType.single){
    if (saveType == SaveType.value){
        return GetActualTypeString();
    }
    if (saveType == SaveType.saveReference){
        return "string";
    }
    if (saveType == SaveType.saveObject){
        return "int";
    }
    if (saveType == SaveType.enumInt){
        return "int";
    }
    }

    if (holderType == HolderType.list || holderType == HolderType.array){
    if (saveType == SaveType.value){
        return "CLASS[]".Replace("CLASS",GetActualTypeString());
    }
    if (saveType == SaveType.saveReference){
        return "string[]";
    }
    if (saveType == SaveType.saveObject){
        return "int[]";
        }
    if (saveType == SaveType.enumInt){
        return "int[]";
        }
    }

    return type;
}

/// <summary>
/// Strips the container from the reflected type text. For example,
/// "System.Collections.Generic.List`1[Game+Item]" as a list becomes "Game+Item" and then
/// "Game.Item". The int and bool shortcuts compare the unstripped type, so they match only single
/// fields.
/// </summary>
public string GetActualTypeString(){

    string str = type;

    if (holderType == HolderType.list){
       str = str.Replace("System.Collections.Generic.List`1[","").Replace("]","");
    }

    if (holderType == HolderType.array){
        str = str.Replace("[]","");
    }

    if (type == "System.Int32"){return "int";}
    if (type == "System.Boolean"){return "bool";}

    return str.Replace("+",".");

}

/// <summary>
/// Returns a template whose FIELDNAME and LOADEDTYPE are filled later by Replace. A value List is
/// turned into an array, with null kept as null. A value array has no branch of its own and falls
/// through to the plain copy at the end.
/// </summary>
public string GetSave(){
    if (saveType == SaveType.value && holderType == HolderType.single){
        return "FIELDNAME = src.FIELDNAME;\n";
    }

    if (saveType == SaveType.value && holderType == HolderType.list){
        return "FIELDNAME = src.FIELDNAME == null?null:src.FIELDNAME.ToArray();\n";
    }

    if (saveType == SaveType.saveObject){
        if (holderType == HolderType.list){
        return "FIELDNAME = SM().GetSavedObjects_FromList<LOADEDTYPE>(src.FIELDNAME);\n";
        }
        if (holderType == HolderType.single){
        return "FIELDNAME = SM ().GetSaved (src.FIELDNAME);\n";
        }
        if (holderType == HolderType.array){
        return "FIELDNAME = SM().GetSavedObjects_FromArray<LOADEDTYPE>(src.FIELDNAME);\n";
        }

    }
    if (saveType == SaveType.enumInt){
        if (holderType == HolderType.single){
        return "FIELDNAME = (int)src.FIELDNAME;\n";
        }
        if (holderType == HolderType.list){
        // A null source becomes an empty int array; otherwise each element is cast to int one by
        // one.
        return "FIELDNAME = src.FIELDNAME == null ? new int[0]: new int[src.FIELDNAME.Count];"
            +"for (int i = 0; i < FIELDNAME.Length; i++) {FIELDNAME[i] = (int)src.FIELDNAME[i];}";
        }
        if (holderType == HolderType.array){
        return "FIELDNAME = src.FIELDNAME == null ? new int[0]: new int[src.FIELDNAME.Length];"
            +"for (int i = 0; i < FIELDNAME.Length; i++) {FIELDNAME[i] = (int)src.FIELDNAME[i];}";
        }

    }

    if (saveType == SaveType.saveReference){
        if (holderType == HolderType.single){
        return "FIELDNAME = GetRef(src.FIELDNAME);\n";
        }
        if (holderType == HolderType.list){
        return "FIELDNAME = GetRefs_FromList<LOADEDTYPE>(src.FIELDNAME);\n";
        }
        if (holderType == HolderType.array){
        return "FIELDNAME = GetRefs_FromArray<LOADEDTYPE>(src.FIELDNAME);\n";
        }
    }

    return "FIELDNAME = src.FIELDNAME;\n";
}

/// <summary>
/// Mirror of GetSave that writes into dest. A value List is rebuilt only when the saved array is
/// non-null, so otherwise dest keeps what it had. An enumInt List treats null as zero length.
/// </summary>
public string GetLoad(){

    if (saveType == SaveType.value && holderType == HolderType.single){
        return "dest.FIELDNAME = FIELDNAME;\n";
    }

    if (saveType == SaveType.value && holderType == HolderType.list){
        return "if (FIELDNAME != null)"+"{dest.FIELDNAME = new List<LOADEDTYPE>();"+"\n"+"for (int i = 0; i < FIELDNAME.Length; i++){"+"\n"+"\tdest.FIELDNAME.Add(FIELDNAME[i]);"+"\n"+"}}\n";
    }

    if (saveType == SaveType.saveObject){
        if (holderType == HolderType.list){
        return "dest.FIELDNAME = SM ().GetLoadedObjects_ToList<LOADEDTYPE,SAVEDTYPE> (FIELDNAME,SD().OBJECTLISTNAME);\n";
        }
        if (holderType == HolderType.single){
        return "dest.FIELDNAME = SM ().GetLoadedObject<LOADEDTYPE,SAVEDTYPE> (FIELDNAME,SD().OBJECTLISTNAME);\n";
        }
        if (holderType == HolderType.array){
        return "dest.FIELDNAME = SM ().GetLoadedObjects_ToArray<LOADEDTYPE,SAVEDTYPE> (FIELDNAME,SD().OBJECTLISTNAME);\n";
        }
    }
    if (saveType == SaveType.enumInt){
        if (holderType == HolderType.single){
        return "dest.FIELDNAME = (LOADEDTYPE)FIELDNAME;\n";
        }
        if (holderType == HolderType.list){
        return "dest.FIELDNAME = new List<LOADEDTYPE>();"+
        "for (int i = 0; i < (FIELDNAME == null?0:FIELDNAME.Length); i++) {dest.FIELDNAME.Add((LOADEDTYPE)FIELDNAME[i]);}\n";
        }
        if (holderType == HolderType.array){
        return "dest.FIELDNAME = new LOADEDTYPE[FIELDNAME.Length];"+
        "for (int i = 0; i < FIELDNAME.Length; i++) {dest.FIELDNAME[i] = (LOADEDTYPE)FIELDNAME[i];}\n";
        }
    }

    if (saveType == SaveType.saveReference){
        if (holderType == HolderType.single){
        return "dest.FIELDNAME = (LOADEDTYPE)LoadRef(FIELDNAME);\n";
        }
        if (holderType == HolderType.list){
        return "dest.FIELDNAME = LoadRefs_ToList<LOADEDTYPE>(FIELDNAME);\n";
        }
        if (holderType == HolderType.array){
        return "dest.FIELDNAME = LoadRefs_ToArray<LOADEDTYPE>(FIELDNAME);\n";
        }
    }

    return "dest.FIELDNAME = FIELDNAME;\n";
}

/// <summary>
/// For "Game.Item" this gives "listOfGameItem"; it fills OBJECTLISTNAME in the load lines that read
/// saved objects.
/// </summary>
public string GetObjectListName(){
        return "listOf" + GetActualTypeString().Replace(".","");
}

/// <summary>
/// For "Game.Item" this gives "GameItem_Save".
/// </summary>
public string GetSavedTypeName(){
    return GetActualTypeString().Replace(".","") + "_Save";
}


/// <summary>
/// LOADEDTYPE and SAVEDTYPE here come from this field's element type, not from the class being
/// saved; the class-level values are filled in GetWholeEverything.
/// </summary>
public string Replace(string s){
    return s.Replace("FIELDNAME",fieldName)
    .Replace("LOADEDTYPE",GetActualTypeString())
    .Replace("OBJECTLISTNAME",GetObjectListName())
    .Replace("SAVEDTYPE",GetSavedTypeName())
    .Replace("FIELDTYPE",GetSavedTypeString());
}


}



}
