/*
 * Lists the five aggregate kinds count, max, min, avg and sum as enum values.
 */
namespace Meta.Data
{
	public enum Special
	{
		count,max,min,avg,sum
	}
}
