/*
 * Marks a recorder that writes what is played out as a file. No caller goes through this
 * interface, so it declares nothing.
 */
public interface IRecordOut
{
}
