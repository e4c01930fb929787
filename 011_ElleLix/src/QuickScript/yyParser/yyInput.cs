/*
 * A token source for the parser: advance moves on, and token and value describe the current token.
 */
namespace ElleLix.QuickScript.yyParser {
    public interface yyInput {
        bool advance();
        int token();
        object value();
    }
}
