namespace MimeRo.Tests
{
}
