/*
 * Keeps a SQLite connection field in a MonoBehaviour whose lifecycle methods do nothing, next to a
 * Person row type for query-based storage.
 */
using UnityEngine;


using SQLite4Unity3d;

using Mono.Data.SqliteClient;


public class DBUtility : MonoBehaviour
{
	private SQLiteConnection conn;

	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}
}

#region Query Based Database Example

public class Person {

	public Person(){

	}

	/// <summary>
	/// SQLite assigns Id on insert.
	/// </summary>
	[PrimaryKey, AutoIncrement]
	public int Id {get; set;}
	public string Name {get;set;}
	
	public string Surname {get;set;}
	
	public int Age {get;set;}

	
	public override string ToString()
	{
		return string.Format("[Person: Id={0}, Name={1},  Surname={2}, Age={3}]", Id, Name, Surname, Age);
	}
	
}
#endregion
