<?php
// Starts (mode=write) or extends (mode=append) the file named by file, relative to the data
// folder, with the text of line.
file_put_contents(__DIR__ . '/../' . $_GET['file'], $_GET['line'], $_GET['mode'] == 'append' ? FILE_APPEND : 0);
