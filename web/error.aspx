<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <title>Error</title>
    <link rel="stylesheet" href="/lib/bootstrap/css/bootstrap.min.css" />
</head>
<body>
    <div class="container">
        <h1>Something went wrong</h1>
        <p>The error has been logged. <a href="/home">Back to the start</a></p>
    </div>
</body>
</html>
