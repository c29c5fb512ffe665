// Stands in for Unity's AOT namespace, which the Apollo SDK files import (for the attribute that marks
// their native callbacks); nothing in it is used here.
namespace AOT
{
}
