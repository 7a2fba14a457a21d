#!/bin/sh
# Stands in for the user's web browser during sign-in (set IMCLIENT_BROWSER to this file): it
# opens the sign-in page and follows its redirects back to the program's local callback address,
# as a user who approves the request would.
exec curl -s -L -o /dev/null --max-time 60 "$1"
