namespace RepCommon { public static class License {} }
