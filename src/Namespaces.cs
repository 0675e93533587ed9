// The files name these namespaces in using lines and use nothing from them.
namespace Obravel.Log
{
}

namespace Obravel.Error
{
}

namespace Obravel.LocalizedText
{
}
