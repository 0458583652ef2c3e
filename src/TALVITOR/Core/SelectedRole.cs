/*
 * Three roles, Student, Teacher and Parent, with Student as the default.
 */
namespace TALVITOR.Core
{
  public enum SelectedRole { Student, Teacher, Parent }
}
