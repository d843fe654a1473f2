/*
 * UIManager imports this namespace; its helpers (MyTools) are global.
 */
namespace StaticClass
{
}
