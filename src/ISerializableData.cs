/*
 * Implemented by everything whose state is saved into a level file or a snapshot: it hands back
 * its current state as the serializable data class that it was initialized from.
 */
public interface ISerializableData<T>
{
	T SerializeAsData();
}
