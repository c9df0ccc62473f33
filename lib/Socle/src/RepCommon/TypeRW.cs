namespace RepCommon
{
	/// <summary>Lecture / écriture d'une table ou d'une colonne par un objet métier.</summary>
	public enum TypeRW { None, Read, Write, Creation, Update }
}
